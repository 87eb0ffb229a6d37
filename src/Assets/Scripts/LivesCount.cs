/*
 * Shows the player's lives as a number and as heart icons, with an infinity display while lives
 * are unlimited. A countdown text refreshes once a second while the component is enabled. The
 * display is rebuilt whenever the save manager raises a lives change, and tapping the counter
 * opens either a max-lives notice or the get-more-lives window.
 */
using System.Collections;
using UnityEngine;

public class LivesCount : MonoBehaviour
{
    public TextSetter lifes;
    public TextSetter lifesPrev;
    public TextSetter lifesTimer;
    public GameObject[] lifeIcons;
    public SpriteRenderer infIcon;
    public GameObject infObject;
    public bool timerOnInfLives = true;

    void OnEnable()
    {
        SaveManager.OnLivesChanged += OnLivesChanged;
        // Redraws right away, so the counter is correct on enable without waiting for the next
        // change.
        OnLivesChanged();
        if (lifesTimer != null)
            StartCoroutine("Refresh");
    }

    void OnDisable()
    {
        SaveManager.OnLivesChanged -= OnLivesChanged;
        if (lifesTimer != null)
            StopCoroutine("Refresh");
    }

    [Signal]
    void NoLives()
    {
        if (Singleton<SaveManager>.Instance.GetLives() >= SaveManager.MAX_LIVES)
        {
            AnalyticsHelper.Event(this.name, "max lives");
            LastWindowBehavior<WindowNotification>.Last().MaxLives();
        }
        else
        {
            AnalyticsHelper.Event(this.name, "add lives");
            WindowNoLives.Last().showWindow();
        }
    }

    void OnLivesChanged()
    {
        if (Singleton<SaveManager>.Instance.UnlimitedLives)
        {
            // When an infinity icon or object exists, it replaces the numeric texts, which are
            // hidden. The ∞ text is shown only when no such object exists.
            bool val = infIcon != null || infObject != null;
            if (infIcon != null)
            { 
                infIcon.gameObject.SetActive(true);
            }
            if (infObject != null)
                infObject.gameObject.SetActive(true);
            if (lifes != null)
            {
                lifes.SetText("∞");
                lifes.gameObject.SetActive(!val);
            }
            if (lifesPrev != null)
            {
                lifesPrev.SetText("∞");
                lifesPrev.gameObject.SetActive(!val);
            }
            SetHearts(SaveManager.MAX_LIVES);
            return;
        }

        int lives = Singleton<SaveManager>.Instance.GetLives();
        if (infIcon != null)
        {
            infIcon.gameObject.SetActive(false);
        }

        if (infObject != null)
            infObject.gameObject.SetActive(false);
        if (lifes != null)
        {
            lifes.SetText(lives.ToString());
            lifes.gameObject.SetActive(true);
        }
        if (lifesPrev != null)
        {
            // Shows one more than the current count, so 2 lives displays "3".
            lifesPrev.SetText((lives + 1).ToString());
            lifesPrev.gameObject.SetActive(true);
        }

        SetHearts(lives);
    }

    private void SetHearts(int lives)
    {
        // Heart i is shown only when i is below lives. For example, 2 lives shows hearts 0 and 1.
        for (int i = 0; i < lifeIcons.Length; ++i)
        {
            if (lifeIcons[i] != null)
                lifeIcons[i].SetActive(i < lives);
        }
    }

    IEnumerator Refresh()
    {
        lifesTimer.SetText(Singleton<SaveManager>.Instance.TimeToRestoreLiveAsString());
        if (Singleton<SaveManager>.Instance.UnlimitedLives)
            lifesTimer.gameObject.SetActive(timerOnInfLives);
        else
            lifesTimer.gameObject.SetActive(true);
        yield return new WaitForSeconds(1.0f);
        // Rather than looping, each pass starts a fresh copy of itself by name, which lets
        // StopCoroutine("Refresh") end the chain.
        StartCoroutine("Refresh");        
    }
}
