/*
 * Switches scenes after a half-second delay. LoadLevel shows a locker overlay, hides the current
 * scene's objects, saves, and starts a coroutine. That coroutine later applies the stored level
 * name to the last scene object and hides the overlay. onWaitLoadLevel stays true for the whole
 * delay so other code can poll it.
 */
using UnityEngine;
using System.Collections;


public class SceneLoader : Singleton<SceneLoader>
{
	public GameObject currentLocker;
	
	private bool onWaitLoadLevel = false;
	private bool onHideAll = false;
	
	protected string levelName = string.Empty;

	protected string UILocker = "Prefabs/UILocker";
	
	protected SceneLoader()
	{
	}
	
	public string LevelName()
	{
		return levelName;
	}
	
	public void LoadLevel(string level)
	{
		try
		{	
			Logging.Log("[SceneLoader] Load " + level);
			
			levelName = level;
			
			onWaitLoadLevel = true;
			
			if(!currentLocker)
			{
				currentLocker = Instantiate(Resources.Load(UILocker, typeof(GameObject))) as GameObject;
			}
			
			currentLocker.SetActive(true);
			
			HideAll();
			
			// Stopping first means a repeated call restarts the half-second wait with the newest
			// level name instead of running two switches.
			StopCoroutine("WaitLoadLevel");
			StartCoroutine("WaitLoadLevel");
			
			Singleton<SaveManager>.Instance.Save();
		}
		catch
		{
			Logging.LogWarning("[SceneLoader] Load dropped");
		}
	}
	
	public bool OnWaitLoadLevel()
	{
		return onWaitLoadLevel;
	}
	
	IEnumerator WaitLoadLevel()
	{
		Logging.Log("[SceneLoader] WaitLoadLevel " + levelName);
			
		yield return new WaitForSeconds(0.5f);
		
		onWaitLoadLevel = false;
		
		WindowHelpYourFriends.ResetLockAutoShow();
		
		SceneObjects.Last().SetScene(levelName);
		
		if(currentLocker)
		{
			currentLocker.SetActive(false);
		}
		
		Singleton<AdMobHelper>.Instance.HideBannerAds();
		
		Logging.Log("[SceneLoader] WaitLoadLevel " + levelName + " done");
		
		levelName = string.Empty;
	}
	
	public bool OnHideAll()
	{
		return onHideAll;
	}
	
	public void HideAll()
	{
		// onHideAll is true only while the scene objects are hiding, so code reached from inside
		// that pass can detect it.
		onHideAll = true;
		
		if(SceneObjects.Last() != null)
		{
			SceneObjects.Last().HideAll();
		}
		
		onHideAll = false;
	}
}
