/*
 * Shows the out-of-lives window, which stores itself in a static field so the static Level helper
 * can read its puzzle. Each button logs two analytics events, then either opens another window
 * (friends, recharge, shop, lucky wheel) or starts a video ad. While enabled, a coroutine
 * refreshes the life timer and the title texts once per second by restarting itself. SetPuzzle
 * stores the puzzle whose ID is reported in analytics until the window hides.
 */
using UnityEngine;

public class WindowNoLives : WindowBuyBoost
{
    /// <summary>
    /// Set in Awake; OnDestroy clears it only if it still points to this instance, so destroying an
    /// older window leaves a newer one registered.
    /// </summary>
    static WindowNoLives last = null;
    public TextSetter timeToLifeTimer;
    public GameObject rechargeLifeOpenBtn;
    public TextSetter title;
    public TextSetter title2;
    public GameObject titleImg;
    public GameObject titleImg2;
    PuzzleData puzzle;
    
    public static WindowNoLives Last()
    {
        return last;
    }
    
    public override void Awake()
    {
        try
        {
            last = this;
            base.Awake();
        }
        catch
        {
            Logging.LogWarning("[WindowNoLives] Awake dropped");
        }
    }
    
    public override void OnDestroy()
    {
        if (last == this)
        {
            last = null;
        }
        base.OnDestroy();
    }
    
    public override int priceCoins()
    {
        return WindowShop.PRICE_RECHARGE;
    }
    
    [Signal]
    private void AskFriends()
    {
        AnalyticsHelper.Event(name, "ask friends");
        // Level(true) reports the maximum level reached, not the puzzle stored by SetPuzzle.
        AnalyticsHelper.Event("Lives add", Level(true), "tap help");
        if (LastWindowBehavior<WindowSelectFriends>.Last() != null)
        {
            LastWindowBehavior<WindowSelectFriends>.Last().RequestLives();
        }
    }
    
    [Signal]
    private void RechargeLives()
    {
        AnalyticsHelper.Event(name, "recharge lives");
        AnalyticsHelper.Event("Lives add", Level(true), "tap buy");
        if (WindowRechargeLives.Last() != null)
        {
            WindowRechargeLives.Last().showWindow();
        }
    }
    
    [Signal]
    private void EndlessLives()
    {
        AnalyticsHelper.Event(name, "endless lives");
        AnalyticsHelper.Event("Lives add", Level(true), "tap endless");
        if (LastWindowBehavior<WindowShop>.Last() != null)
        {
            LastWindowBehavior<WindowShop>.Last().showWindow();
        }
    }
    
    [Signal]
    private void LuckyWheel()
    {
        AnalyticsHelper.Event(name, "lucky wheel");
        AnalyticsHelper.Event("Lives add", Level(true), "tap lucky wheel");
        if ( LastWindowBehavior<WindowLuckyWheel>.Last() != null ) {
            LastWindowBehavior<WindowLuckyWheel>.Last().showWindow();
        }
    }
    
    [Signal]
    private void FreeCoins()
    {
        AnalyticsHelper.Event(name, "free coins");
        AnalyticsHelper.Event("Lives add", Level(true), "tap free coins");
        Singleton<AdsManager>.Instance.VideoAds();
    }
    
    [Signal]
    private void Close()
    {
        AnalyticsHelper.Event("Lives add", Level(true), "tap close");
        hideWindow();
    }
    
    /// <summary>
    /// The puzzle is stored before showWindow because showWindow's analytics read it through
    /// Level(false).
    /// </summary>
    public void SetPuzzle(PuzzleData _puzzle)
    {
        puzzle = _puzzle;
        showWindow();
    }
    
    [Signal]
    public override void showWindow()
    {
        base.showWindow();
        string lvl = Level(true);
        string lvl2 = Level(false);
        int sesN = Singleton<SaveManager>.Instance.SessionNumber();
        AnalyticsHelper.Event("Lives no more", lvl2, LivesStr());
        // Per-session events are sent only for sessions one to five; session 3 yields "Lives no
        // more session 3 (on level)".
        if (sesN <= 5)
        {
            AnalyticsHelper.Event("Lives no more session " + sesN + " (on level)", lvl2);
            AnalyticsHelper.Event("Lives no more session " + sesN + " (max level)", lvl);
        }
        // A saved flag makes this event fire only once across sessions.
        if (!Singleton<SaveManager>.Instance.TrackedFirstNoLives)
        {
            Singleton<SaveManager>.Instance.TrackedFirstNoLives = true;
            AnalyticsHelper.Event("Lives no more first", lvl);
        }
        if (LastWindowBehavior<WindowNotification>.Last() != null)
        {
            LastWindowBehavior<WindowNotification>.Last().hideWindow();
        }
    }
    
    [Signal]
    public override void hideWindow()
    {
        // Clearing the puzzle makes later Level(false) calls report "Heart" until SetPuzzle is
        // called again.
        puzzle = null;
        base.hideWindow();
    }
    
    System.Collections.IEnumerator Refresh()
    {
        yield return new WaitForSeconds(1);
        try
        {
            SetTexts();
            // Restarting by name lets StopCoroutine("Refresh") in OnDisable end the loop; if
            // SetTexts throws, the loop stops and a warning is logged.
            StartCoroutine("Refresh");
        }
        catch
        {
            Logging.LogWarning("[WindowNoLives] Refresh");
        }
    }

    void OnEnable()
    {
        StartCoroutine("Refresh");
        SetTexts();
    }
    
    void OnDisable()
    {
        StopCoroutine("Refresh");
    }
    
    void SetTexts()
    {
        if (timeToLifeTimer != null)
        {
            timeToLifeTimer.SetText(Singleton<SaveManager>.Instance.TimeToRestoreLiveAsString());
        }
        int lives = Singleton<SaveManager>.Instance.GetLives();
        bool even = true;
        if ( rechargeLifeOpenBtn != null ) {
            rechargeLifeOpenBtn.SetActive(even || (lives != SaveManager.MAX_LIVES));
        }
        bool has = lives > 0;
        // The prefix switches the title text between the variants for some lives left and for
        // none.
        var prefix = has ? "yes_" : "no_";
        if ( title != null )
            title.SetPrefix(prefix);
        if ( title2 != null )
            title2.SetPrefix(prefix);
        if ( titleImg != null ) {
            titleImg.SetActive(has);
        }
        if ( titleImg2 != null ) {
            titleImg2.SetActive(!has);
        }
    }
    
    string LivesStr()
    {
        return Singleton<SaveManager>.Instance.GetLives().ToString();
    }
    
    /// <summary>
    /// With max true, returns the maximum level; otherwise returns the stored puzzle's ID, or
    /// "Heart" when there is no window or no puzzle.
    /// </summary>
    public static string Level( bool max ) {
        if ( max )
            return "Level " + Singleton<SaveManager>.Instance.GetMaxLevelStr();
        return Last()!=null && Last().puzzle!=null ? "Level " + Last().puzzle.ID : "Heart";
    }

    public override string TrackName()
    {
        return "Window lifes " + LivesStr();
    }
    
    public override string PackName()
    {
        return "No lifes " + LivesStr();
    }
}
