/*
 * Keeps a static handle to the latest instance and switches between named scene windows. The
 * matching scene starts its music, is brought to the parent's origin and is activated. Every other
 * scene is deactivated.
 */
using UnityEngine;
using System.Collections.Generic;

public class SceneObjects : TransformHelper {
	public List<WindowBase> windows;
	public List<WindowBase> scenes;
	public Transform scenesParrent;
	private string lastScene= string.Empty;
	
	static SceneObjects last=null;
	public static SceneObjects Last ()
	{
		return last;
	}
	public override void Awake(){
		base.Awake();
		last=this;
	}
	void OnDestroy(){
		if (last==this) last=null;
	}
	public void SetScene(string name){
		if (name.Equals(lastScene)) return;
		foreach(WindowBase s in scenes){
			if (s) {
				if (s.name== name) {
					if (s.backgroundMusic) Singleton<SoundEffectsHelper>.Instance.MakeMusic(s.backgroundMusic);
					// Offsetting the parent by the scene's negated local y lines that scene up
					// with the parent's origin.
					scenesParrent.localPosition=new Vector3(0,-s.Transform.localPosition.y,0);
					s.SetAnimationState(true,true);
					s.Activate();
				}else {
					s.DeActivate();
					s.SetAnimationState(false,true);
				}
			}
		}
	}
	public void SetWindowsAnimationState(bool value, bool initial){
		foreach (WindowBase s in windows) {
			if (s) s.SetAnimationState(value,initial);
		}
	}
	public void HideAll(){
		foreach (WindowBase s in windows) {
			if (s) s.hideWindowMute();
		}
	}
	[Signal]
	private void Alert(){
		Application.ExternalCall( "alert", "alert" );
		Application.ExternalCall( "console.log","console.log" );
	}
}
