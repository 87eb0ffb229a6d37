/*
 * Settings window with language switches, reset-progress and restore-purchase buttons that open
 * other windows, and social login/logout buttons. Awake subscribes OnSocialLoginedIn to the login
 * event and calls it once with the current status, so the buttons are correct before any event
 * fires. OnDestroy removes the subscription.
 */
using UnityEngine;

public class WindowSettings : LastWindowBehavior<WindowSettings>
{
    public GameObject _socLoginBtn;
    public GameObject _socLogoutBtn;
    public GameObject _vkGroupBtn;

    public override void Awake()
    {
        base.Awake();
        SocialNetwork.OnLoginedIn += OnSocialLoginedIn;
        OnSocialLoginedIn(SocialNetwork.Instance.IsLogined());

        if (_vkGroupBtn)
        {
            // The group button is always hidden when the window wakes.
            _vkGroupBtn.SetActive(false);
        }
    }

    void OnDestroy()
    {
        SocialNetwork.OnLoginedIn -= OnSocialLoginedIn;
    }

    [Signal]
    void SetLanguageRU()
    {
        AnalyticsHelper.Event(name, "lang RU");
        // The language choice is stored on SaveManager.
        SaveManager.Instance.Language = "ru";
    }

    [Signal]
    void SetLanguageEN()
    {
        AnalyticsHelper.Event(name, "lang EN");
        SaveManager.Instance.Language = "en";
    }

    [Signal]
    void SetLanguageES()
    {
    }

    [Signal]
    void ResetProgress()
    {
        AnalyticsHelper.Event(name, "reset progress");
        // The reset window opens only if an instance exists; otherwise the press is just logged.
        if (LastWindowBehavior<WindowResetProgress>.Last() != null)
            LastWindowBehavior<WindowResetProgress>.Last().showWindow();
    }

    [Signal]
    void RestorePurchases()
    {
        AnalyticsHelper.Event(name, "restore purchases");
        if (LastWindowBehavior<WindowRestorePurchase>.Last() != null)
            LastWindowBehavior<WindowRestorePurchase>.Last().showWindow();
    }

    public override string TrackName()
    {
        return "Window settings";
    }

    [Signal]
    void CheckoutSocialAccount()
    {
        SocialLoginButton.CheckLoginStatic();
    }

    void OnSocialLoginedIn(bool result)
    {
        // The login button shows only while logged out and the logout button only while logged in.
        // Either field may be left unassigned.
        if (_socLoginBtn)
        {
            _socLoginBtn.SetActive(!result);
        }
        if (_socLogoutBtn)
        {
            _socLogoutBtn.SetActive(result);
        }
    }

    [Signal]
    void LoadSocialGroup()
    {
    }

    [Signal]
    void LoadWicSocialGroup()
    {
        Application.OpenURL("https://www.facebook.com/pages/example-game-page/0000000000000000");
    }
}
