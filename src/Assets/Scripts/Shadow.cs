/*
 * Forwards clicks on this object to the shared ShadowMask's click event.
 */
using UnityEngine;

public class Shadow : ButtonBehaviour {

	public override void OnClick(){
		Singleton<ShadowMask>.Instance.OnClick();
	}
}
