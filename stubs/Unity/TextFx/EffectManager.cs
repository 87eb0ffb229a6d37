// Stand-in for TextFx's EffectManager: an animation plays for half a second of game time after its delay.
using UnityEngine;

public class EffectManager : MonoBehaviour {
	const float Duration = 0.5f;
	float playingUntil = -1f;

	public bool Playing { get { return Time.time < playingUntil; } }

	public void SetText(string new_text) { }

	public void PlayAnimation(float delay = 0f) { playingUntil = Time.time + delay + Duration; }

	public void ResetAnimation() { playingUntil = -1f; }
}
