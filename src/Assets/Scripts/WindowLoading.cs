/*
 * A loading screen that starts save data preparation in Awake. On its first Update it sets the
 * loading scene and window animation state, then polls every frame until SaveManager reports
 * loaded and loads the main menu.
 */
using UnityEngine;
 
public class WindowLoading : WindowBase
{
	/// <summary>
	/// activated guards the one-time scene setup and is never reset; launched is reset by Activate,
	/// so reactivating the window allows another menu load.
	/// </summary>
	bool activated;
	bool launched;
	
	public override void Awake()
	{
		try
		{
			base.Awake();
			Singleton<SaveManager>.Instance.Prepare();
		}
		catch(System.Exception e) { Logging.LogWarning("[WindowLoading] Awake dropped\n" + e); }
	}

	public override void Activate()
	{
		launched = false;
	}

	public override void Update()
	{
		try
		{
			base.Update();
			if(!activated)
			{
				activated = true;
				SceneObjects.Last().SetScene("WIC_Loading");
				SceneObjects.Last().SetWindowsAnimationState(false, true);
			}
			if(!launched && Singleton<SaveManager>.Instance.IsLoaded())
			{
				Game.LoadLevel("WIC_MainMenu", true);
				launched = true;
			}
		}
		catch(System.Exception e) { Logging.LogWarning("[WindowLoading] Update dropped\n" + e); }
	}

	/// <summary>
	/// Always reports itself as a top window.
	/// </summary>
	public override bool TopWindow()
	{
		return true;
	}
	
	public override string TrackName()
	{
		return "Window loading";
	}
}
