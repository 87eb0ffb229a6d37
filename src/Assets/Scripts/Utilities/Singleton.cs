using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;
	private static bool creating = false;
	private static bool kept = false;
	private static bool quitting = false;
	
	protected Singleton()
	{
		// the component under construction is the instance from now on (its constructor may ask for it)
		if (creating && (object)instance == null)
		{
			instance = this as T;
		}
	}
	
	public static T Instance
	{
		get
		{
			try
			{
				if (quitting)
				{
					return null;
				}
				
				if (creating)
				{
					return instance;
				}
				
				if (!instance)
				{
					instance = FindObjectOfType(typeof(T)) as T;
					kept = false;
				}
				
				if (!instance)
				{
					creating = true;
					instance = null;
					try
					{
						GameObject singleton = new GameObject(typeof(T).Name);
						DontDestroyOnLoad(singleton);
						instance = singleton.AddComponent<T>();
						kept = true;
					}
					finally
					{
						creating = false;
					}
				}
				
				return instance;
			}
			catch
			{
				Logging.LogWarning("[Singleton] Instance of " + typeof(T).Name + " dropped");
				return instance;
			}
		}
	}
	
	public virtual void OnDestroy()
	{
		try
		{
			if ((object)instance == (object)this)
			{
				// a kept singleton only goes away with the application: do not make a new one then
				quitting = kept;
				instance = null;
			}
		}
		catch
		{
			Logging.LogWarning("[Singleton] OnDestroy dropped");
		}
	}
}
