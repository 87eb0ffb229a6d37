using UnityEngine;

public class TutorialMask : ButtonBehaviour
{
	
	[Signal]
	public override void AfterAttention()
	{
		// Runs the inherited handling first, then notifies the shared tutorial manager.
		base.AfterAttention();
		TutorialManager.Instance.AfterAttentionTutorialMask();
	}
}
