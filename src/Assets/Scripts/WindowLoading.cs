using UnityEngine;
 
public class WindowLoading : WindowBase
{
	bool activated;
	bool launched;
	
	public override void Awake()
	{
		try
		{
			Singleton<SaveManager>.Instance.Prepare();
			base.Awake();
		}
		catch { Logging.LogWarning("[WindowLoading] Awake dropped"); }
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
		catch { Logging.LogWarning("[WindowLoading] Update dropped"); }
	}

	public override bool TopWindow()
	{
		return true;
	}
	
	public override string TrackName()
	{
		return "Window loading";
	}
}
