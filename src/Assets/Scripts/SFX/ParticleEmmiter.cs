/*
 * Spawns the assigned particle effect at this object's position through a shared effects helper,
 * and sets the "animated" flag on an optional next Animator.
 */
using UnityEngine;

public class ParticleEmmiter : MonoBehaviour 
{
	public ParticleSystem effect;
	public float effectDeltaDepth;
	public Animator next;

	[Signal]
	public void Emmit ()
	{
		Singleton<SpecialEffectsHelper>.Instance.instantiateParticle (effect, transform.position, effectDeltaDepth);
	}

	[Signal]
	public void AnimateNext ()
	{
		// Leaving next unassigned makes AnimateNext do nothing.
		if (next != null) {
			next.SetBool ("animated", true);
		}
	}
}
