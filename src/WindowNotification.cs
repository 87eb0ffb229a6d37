/*
 * A single reusable dialog serves every notification type. Each entry method stores a type id in
 * CurrType and calls showWindow, which fills the texts and chooses the buttons. Yes, No and Ok
 * then route on that same id, and analytics events are tagged with it. CurrType must therefore be
 * set before the window opens.
 */
using UnityEngine;

public class WindowNotification : LastWindowBehavior<WindowNotification>
{
    /// <summary>
    /// Each id is also the prefix of its text keys. For example, "restart_notif" reads
    /// "restart_notif_body", "_yes", "_no", "_ok" and "_name".
    /// </summary>
    private const string RESTART_ID = "restart_notif";
    private const string RESET_ID = "reset_notif";
    private const string SOCIAL_LOGOUT = "social_logout";
    private const string SOCIAL_SHARE = "social_share";
    private const string SOCIAL_SHARE_OK = "social_share_ok";
    private const string TO_MAIN_MENU_ID = "to_main_menu";
    private const string TO_PUZZLE_ID = "to_puzzle";
    private const string CANT_USE_EXTRA = "cant_use_extra";
    private const string CANT_USE_MAGIC = "cant_use_magic";
    private const string CANT_USE_XRAY = "cant_use_xray";
    private const string CANT_USE_UNDO = "cant_use_undo";
    private const string COMING_SOON = "coming_soon";
    private const string MAX_LIVES = "max_lives";
    private const string TRY_LATER = "try_later";
    private const string FAILED_CONNECT = "failed_connect";
    private const string COMPLEATE_PREV_PUZZLE = "compleate_prev_puzzle";

    public TextSetter body;
    public TextSetter yes;
    public TextSetter no;
    public TextSetter ok;

    public GameObject YesButton;
    public GameObject NoButton;
    public GameObject OkButton;

    [Signal]
    public WindowResetProgress ResetWindow;

    private string CurrType = "";

    /// <summary>
    /// These are passed as format arguments to every text lookup. Only CompleatePreviousPuzzle
    /// assigns them, so later types still receive the values from its last call.
    /// </summary>
    private string param1 = "";
    private string param2 = "";
    private string param3 = "";

    [Signal]
    public override void showWindow()
    {
        // Texts and buttons are rebuilt on every show because the same instance switches between
        // types.
        base.showWindow();
        SetTexts();
        SetButtons();
    }

    [Signal]
    private void Yes()
    {
        // Restart, reset, main-menu and puzzle yes handlers reload a scene or reset save data
        // without calling hideWindow. Every other type, including the one-button types, just
        // hides.
        AnalyticsHelper.Event(name, CurrType, "yes");
        if (CurrType.Equals(RESTART_ID))
        {
            RestartYes();
        }
        else if (CurrType.Equals(RESET_ID))
        {
            ResetYes();
        }
        else if (CurrType.Equals(TO_MAIN_MENU_ID))
        {
            ToMainMenuYes();
        }
        else if (CurrType.Equals(TO_PUZZLE_ID))
        {
            ToPuzzleYes();
        }
        else if (CurrType.Equals(SOCIAL_LOGOUT))
        {
            // The logout runs before the window hides.
            SocialLoginButton.SocialLogout();
            hideWindow();
        }
        else if (CurrType.Equals(SOCIAL_SHARE))
        {
            // The dialog hides first, and then the last WindowWin is asked to share.
            hideWindow();
            LastWindowBehavior<WindowWin>.Last().Share();
        }
        else
        {
            hideWindow();
        }
    }

    [Signal]
    private void No()
    {
        // No has no social branches, so logout and share simply close on No.
        AnalyticsHelper.Event(name, CurrType, "no");
        if (CurrType.Equals(RESTART_ID))
        {
            RestartNo();
        }
        else if (CurrType.Equals(RESET_ID))
        {
            ResetNo();
        }
        else if (CurrType.Equals(TO_MAIN_MENU_ID))
        {
            ToMainMenuNo();
        }
        else if (CurrType.Equals(TO_PUZZLE_ID))
        {
            ToPuzzleNo();
        }
        else
        {
            hideWindow();
        }
    }
    
    [Signal]
    private void Ok()
    {
        // Ok only closes, and it is the sole button the informational types show.
        AnalyticsHelper.Event(name, CurrType, "ok");
        hideWindow();
    }

    private void SetButtons()
    {
        // Ten types get the single OK button. All remaining types, such as restart, reset,
        // navigation, logout and share, show Yes and No instead. Unlike the text fields, these
        // button objects are used without null checks.
        bool one = (CurrType == CANT_USE_EXTRA) ||
                   (CurrType == CANT_USE_MAGIC) ||
                   (CurrType == CANT_USE_XRAY) ||
                   (CurrType == CANT_USE_UNDO) ||
                   (CurrType == COMING_SOON) ||
                   (CurrType == MAX_LIVES) ||
                   (CurrType == TRY_LATER) ||
                   (CurrType == COMPLEATE_PREV_PUZZLE) ||
                   (CurrType == SOCIAL_SHARE_OK) ||
                   (CurrType == FAILED_CONNECT);
        YesButton.SetActive(!one);
        NoButton.SetActive(!one);
        OkButton.SetActive(one);
    }

    private void SetTexts()
    {
        if (body != null)
        {
            // For example, CompleatePreviousPuzzle looks up "compleate_prev_puzzle_body" with its
            // two parameters.
            body.SetText(Singleton<TextManager>.Instance.GetText(CurrType + "_body", param1, param2, param3));
        }
        if (yes != null)
        {
            yes.SetText(Singleton<TextManager>.Instance.GetText(CurrType + "_yes", param1, param2, param3));
        }
        if (no != null)
        {
            no.SetText(Singleton<TextManager>.Instance.GetText(CurrType + "_no", param1, param2, param3));
        }
        if (ok != null)
        {
            ok.SetText(Singleton<TextManager>.Instance.GetText(CurrType + "_ok", param1, param2, param3));
        }
    }

    [Signal]
    public void RestartShow()
    {
        CurrType = RESTART_ID;
        showWindow();
    }

    private void RestartYes()
    {
        // Reloads the current level, passing true.
        Singleton<Game>.Instance.CurrLevel.loadLevel(true);
    }

    private void RestartNo()
    {
        hideWindow();
    }

    public void ResetShow()
    {
        CurrType = RESET_ID;
        showWindow();
    }

    private void ResetYes()
    {
        // Calls NewUser with true on the save data.
        Singleton<SaveManager>.Instance.NewUser(true);
    }

    private void ResetNo()
    {
        hideWindow();
        // Also closes the linked reset-progress window this confirmation belongs to.
        ResetWindow.hideWindow();
    }

    [Signal]
    public void SocialLogout()
    {
        CurrType = SOCIAL_LOGOUT;
        showWindow();
    }

    [Signal]
    public void SocialShareOk()
    {
        CurrType = SOCIAL_SHARE_OK;
        showWindow();
    }

    [Signal]
    public void SocialShare()
    {
        CurrType = SOCIAL_SHARE;
        showWindow();
    }

    [Signal]
    private void ToMainMenuShow()
    {
        CurrType = TO_MAIN_MENU_ID;
        showWindow();
    }

    private void ToMainMenuYes()
    {
        // Loads the main-menu scene by name, passing true.
        Game.LoadLevel("WIC_MainMenu", true);
    }

    private void ToMainMenuNo()
    {
        hideWindow();
    }

    [Signal]
    public void ToPuzzleShow()
    {
        CurrType = TO_PUZZLE_ID;
        showWindow();
    }

    private void ToPuzzleYes()
    {
        Game.LoadLevel("WIC_Puzzle", true);
    }

    private void ToPuzzleNo()
    {
        hideWindow();
    }

    [Signal]
    public void CantUseExtra()
    {
        CurrType = CANT_USE_EXTRA;
        showWindow();
    }

    [Signal]
    public void CantUseMagic()
    {
        CurrType = CANT_USE_MAGIC;
        showWindow();
    }

    [Signal]
    public void CantUseXRay()
    {
        CurrType = CANT_USE_XRAY;
        showWindow();
    }

    [Signal]
    public void CantUseUndo()
    {
        CurrType = CANT_USE_UNDO;
        showWindow();
    }

    [Signal]
    public void ComingSoon()
    {
        CurrType = COMING_SOON;
        showWindow();
    }

    [Signal]
    public void MaxLives()
    {
        CurrType = MAX_LIVES;
        showWindow();
    }

    [Signal]
    public void TryLater()
    {
        CurrType = TRY_LATER;
        showWindow();
    }

    [Signal]
    public void ShowFailedToConnect()
    {
        CurrType = FAILED_CONNECT;
        showWindow();
    }

    public void CompleatePreviousPuzzle(string Param1, string Param2)
    {
        // These fill the first two format arguments of the previous-puzzle texts.
        param1 = Param1;
        param2 = Param2;
        CurrType = COMPLEATE_PREV_PUZZLE;
        showWindow();
    }

    public override void TrackShowWindow()
    {
        // Show and close events carry the current type id as their second argument.
        AnalyticsHelper.Event(name, CurrType, "show");
    }

    public override void TrackHideWindow()
    {
        AnalyticsHelper.Event(name, CurrType, "close");
    }

    public override string TrackName()
    {
        // The tracking name is localized text read from the "<type>_name" key, so it depends on
        // CurrType at call time.
        return "Window notification " + Singleton<TextManager>.Instance.GetText(CurrType + "_name");
    }
}
