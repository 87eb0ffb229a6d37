/*
 * Keeps its object active only while SharedConfig.DEVELOP is true, and checks again on every
 * SharedConfig.OnChanged event until the object is destroyed.
 */
using UnityEngine;
 
public class ActiveOnDevelop : MonoBehaviour {
	
	public bool developOnly = true;
	public bool luckyWheel = false;
	
	private void Awake () {
		SharedConfig.OnChanged += OnChanged;
		OnChanged ();
	}
	
	private void OnDestroy ()
	{
		SharedConfig.OnChanged -= OnChanged;
	}
	
	public void OnChanged ()
	{
		if (developOnly)
		{
			gameObject.SetActive(SharedConfig.DEVELOP);
		}
		if (luckyWheel) {
		}
	}
}
