/*
 * Singleton that loads the mask prefab from Resources as its child and toggles the prefab's
 * "visible" animator flag. It places the mask along z relative to a given transform and
 * rebroadcasts clicks through a static event.
 */
using UnityEngine;

public class ShadowMask : Singleton<ShadowMask> {

	protected Animator mask;
	protected Transform transf;

	public delegate void ClickAction();
	public static event ClickAction OnMaskClicked;

	protected ShadowMask(){
	}
	
	void Awake () {
		try {
			transf= transform;
			if (mask != null) Destroy (mask.gameObject);
			GameObject temp =(GameObject)Instantiate (Resources.Load ("Prefabs/ShadowMask", typeof(GameObject)));
			temp.transform.parent = transf;
			mask = temp.GetComponent<Animator>();
		}catch
		{
			Logging.LogWarning("[ShadowMask] Awake dropped");
		}
	}
	
	public void SetVisibleMask(Transform on,bool value,float depth = 0f){
		mask.SetBool ("visible",value);
		if (on!=null) {
			Vector3 v= transform.position;
			// With on at z -2 and depth 0, the mask moves to z -1.9.
			v.z= on.position.z+0.1f+depth;
			transform.position=v;
		}
	}
	public void OnClick(){
		callOnMaskClicked();
	}
	private void callOnMaskClicked(){
		try {
			if (OnMaskClicked!=null) OnMaskClicked();
		}catch{
			Logging.LogWarning("[ShadowMask] OnMaskClicked dropped");
		}
	}
}
