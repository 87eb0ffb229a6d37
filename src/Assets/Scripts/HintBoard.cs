/*
 * Shows a rotating hint. Init reads the hint count from TextManager and calls NextHint, which
 * swaps the shown hint prefab for a random hint text that differs from the last one. It then
 * schedules itself again through WaitNextHint every 3.5 seconds. Stop halts that loop and destroys
 * the current hint.
 */
using System.Collections;
using UnityEngine;

public class HintBoard : MonoBehaviour {

    protected int lastHintInd;
    protected int hintsCount;

    private GameObject lastHint;

    protected string HintText = "Prefabs/HintText";

    public void Init()
    {
	    try
	    {
            // If the count text is not numeric, Convert throws, the catch logs a warning and no
            // hints are started.
            hintsCount = System.Convert.ToInt32(Singleton<TextManager>.Instance.GetText("hints_count"));
            NextHint();
        }
        catch
	    {
		    Logging.LogWarning("[HintBoard] Awake dropped");
	    }

    }

    public void Stop()
    {
        StopCoroutine("WaitNextHint");
        Clear();
    }

    private void Clear()
    {
        if (lastHint != null)
        {
            Object.Destroy(lastHint);
            lastHint = null;
        }
    }

    private void NextHint()
    {
        if (hintsCount < 1)
        {
            return;
        }
        // With a single hint already shown, the loop below could never pick a different index,
        // because rnd.Next(1)+1 is always 1.
        if (hintsCount == 1 && lastHintInd == 1)
        {
            //no other hints at this locs -> no animation
            return;
        }
        Clear();
        lastHint = (GameObject)Instantiate(Resources.Load(HintText, typeof(GameObject)));
        TextSetter hintText = lastHint.GetComponent<TextSetter>();
        if (hintText != null)
        {
            System.Random rnd = new System.Random();
            int tmp = lastHintInd;
            // Rerolls until the index differs from the last one; for example, with a count of 3
            // and a last index of 2, it loops until it draws 1 or 3.
            while (lastHintInd == tmp)
            {
                tmp = rnd.Next(hintsCount) + 1;
            }
            lastHintInd = tmp;

            string mess = Singleton<TextManager>.Instance.GetText("hint_" + tmp);
            hintText.SetText(mess);
        }
        // The coroutine is started by name so that Stop can end it with StopCoroutine and the same
        // string.
        StartCoroutine("WaitNextHint");
    }

    private IEnumerator WaitNextHint()
    {
        yield return new WaitForSeconds(3.5f);
        NextHint();
    }
}
