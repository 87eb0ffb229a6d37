/*
 * Lucky wheel button that polls SaveManager's FreeReel flag once a second while enabled, switching
 * the idle clip and active effect when the flag changes. Its signal opens the last
 * WindowLuckyWheel.
 */
using System.Collections;
using UnityEngine;

public class LuckyWheel : ButtonBehaviour
{
    bool free;

    public GameObject activeEffect;

    void SetState()
    {
        bool val = Singleton<SaveManager>.Instance.FreeReel;
        // Acting only on a change avoids resetting the handle every poll; free starts false, so a
        // false flag on the first poll changes nothing.
        if (free != val)
        {
            free = val;
            clipIdle = free ? "clipIdle" : string.Empty;
            SetHandleState(false, false);
            if (activeEffect)
                activeEffect.SetActive(free);
        }
    }

    IEnumerator Refresh()
    {
        yield return new WaitForSeconds(1.0f);
    
	    try
	    {
            SetState();
            // Each tick restarts itself, forming a polling loop that OnDisable stops by name.
            StartCoroutine("Refresh");
        }
        catch
	    {
		    Logging.LogWarning("[LuckyWheel] Refresh");
	    }
    }

    public override void OnEnable()
    {
        base.OnEnable();
        StartCoroutine("Refresh");
        SetState();
    }

    void OnDisable()
    {
        StopCoroutine("Refresh");
    }

    [Signal]
    void ShowLuckyWheel()
    {
        if (LastWindowBehavior<WindowLuckyWheel>.Last())
            LastWindowBehavior<WindowLuckyWheel>.Last().showWindow();
    }    
}
