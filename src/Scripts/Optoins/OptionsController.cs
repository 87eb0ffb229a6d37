/*
 * Toggle button that shows one saved option (sound, music or notifications) and changes it when
 * pressed. While enabled it listens to SaveManager.OnOptionsChanged so its clicked state follows
 * the saved value. The signal handlers change the setting, then send the new value to analytics.
 */
using UnityEngine;

public class OptionsController : ButtonBehaviour {
	public bool isSoundController;
	public bool isMusicController;
    public bool isNotificationController;

    public override void OnEnable() {
        base.OnEnable();

        // Syncs right away on enable, because the event only fires on later changes.
        SaveManager.OnOptionsChanged += OnOptionsChanged;
        OnOptionsChanged();
    }

    void OnDisable() {
        SaveManager.OnOptionsChanged -= OnOptionsChanged;
    }

    /// <summary>
    /// Clicked means the option is on, so the muted flags are negated; if several flags are set,
    /// the last one wins.
    /// </summary>
    void OnOptionsChanged() {
        if (isSoundController) {
            setClicked(!Singleton<SaveManager>.Instance.SoundsIsMuted);
        }
        if (isMusicController) {
            setClicked(!Singleton<SaveManager>.Instance.MusicIsMuted);
        }
        if (isNotificationController) {
            setClicked(Singleton<SaveManager>.Instance.Notifications);
        }
    }

	[Signal]
	private void checkSound() {
		Singleton<SoundEffectsHelper>.Instance.CheckSounds();

		AnalyticsHelper.Event("Settings chenged","Sound",Singleton<SaveManager>.Instance.SoundsIsMuted.ToString());
	}

	[Signal]
	private void checkMusic() {
		Singleton<SoundEffectsHelper>.Instance.CheckMusic();

		AnalyticsHelper.Event("Settings chenged","Music",Singleton<SaveManager>.Instance.MusicIsMuted.ToString());
	}

    [Signal]
    private void checkNotification() {
        Singleton<SaveManager>.Instance.CheckNotification();

        AnalyticsHelper.Event("Settings chenged","Notifications",Singleton<SaveManager>.Instance.Notifications.ToString());
    }
}
