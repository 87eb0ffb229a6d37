/*
 * Sends the named message to the target GameObject, skipping silently when either is unset.
 */
using UnityEngine;

[System.Serializable]
public class Signal
{
	public GameObject target;
	public string method;
	
	public void Invoke()
	{
		try
		{
			if (target != null && !string.IsNullOrEmpty(method))
			{
				target.SendMessage(method);
			}
		}
		catch
		{
			Logging.LogWarning("[Signal] Invoke " + method + " dropped");
		}
	}
}
