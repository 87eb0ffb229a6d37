/*
 * Starts an asynchronous load of the scene "WIC" on the first frame with activation held back, and
 * mirrors the load progress onto a progress bar. The scene is allowed to activate once Unity
 * reports progress of 0.9.
 */
using UnityEngine;

public class WindowPreLoading : TransformHelper
{

	public ProgressSprite loadingProgress;
	public float progress = 0f;
	
	bool launched = false;
	AsyncOperation async = null;
	
	public override void Awake() {
		// async is still null here, so the bar starts at 0.
		SetProgress(Progress());
	}
	
	
	// Update is called once per frame
	void Update () {
		if (!launched) {
			Logging.Log("[WindowPreLoading] start loading");
			async = Application.LoadLevelAsync("WIC");
			async.allowSceneActivation = false;
			launched = true;
			progress = 0f;
		}
		
		if (async != null) {
		
			progress = Progress();
			
			SetProgress(progress);
			
			// While allowSceneActivation is false, Unity stops progress at 0.9 once loading is
			// done. Clearing async afterwards makes activation happen once, and later frames skip
			// this block.
			if (progress >= 0.9f) {
				Logging.Log("[WindowPreLoading] activate scene");
				async.allowSceneActivation = true;
				SetProgress(1f);
				async = null;
			}
			
		}
	}
	
	void SetProgress(float value) {
		if (loadingProgress != null) {
			loadingProgress.SetProgress(value);
		}
	}
	
	public float Progress() {
		if (async == null) return 0f;
		return async.progress;
	}
}
