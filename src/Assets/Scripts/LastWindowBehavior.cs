/*
 * Keeps, for each window type T, a static reference to a T found in the scene at Awake. Last
 * returns it and OnDestroy clears it.
 */
using UnityEngine;

public class LastWindowBehavior<T> : WindowBase where T : WindowBase
{
    private static T last;

    public static T Last()
    {
        return LastWindowBehavior<T>.last;
    }

    public override void Awake()
    {
	    try
	    {
            LastWindowBehavior<T>.last = FindObjectOfType(typeof(T)) as T;
            base.Awake();
        }
        catch
	    {
		    Logging.LogWarning("[] Awake dropped");
	    }
    }

    void OnDestroy()
    {
        // Clears the reference only when it points to this instance.
        if (LastWindowBehavior<T>.last == this as T)
            LastWindowBehavior<T>.last = null;
    }
}
