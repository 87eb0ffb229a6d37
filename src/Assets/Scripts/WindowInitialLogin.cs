/*
 * Handles the first-launch choice between social login and guest play. While enabled, it refreshes
 * the bonus-coin text on shop changes and watches save changes to detect a completed login.
 * Activating locks the help-your-friends auto show and deactivating unlocks it. Both paths set
 * InitialLogined and load the main menu.
 */
using UnityEngine;

public class WindowInitialLogin : WindowBase
{
	public TextSetter bonusCoins;

	void OnEnable()
	{
		WindowShop.OnShopChanged += RefreshTexts;
		SaveManager.onChangeSaveAction += OnChangeSave;
		RefreshTexts();
	}
	
	void OnDisable()
	{
		// Removes the same handlers added in OnEnable, so a disabled window gets no static events.
		WindowShop.OnShopChanged -= RefreshTexts;
		SaveManager.onChangeSaveAction -= OnChangeSave;
	}
	
	public override void Activate()
	{
		base.Activate();
		WindowHelpYourFriends.ChangeLockAutoShow(true);
	}

	public override void DeActivate()
	{
		base.DeActivate();
		WindowHelpYourFriends.ChangeLockAutoShow(false);
	}
	
	void RefreshTexts()
	{
		if(bonusCoins != null) bonusCoins.SetText(WindowShop.LOGIN_BONUS.ToString());
	}

	void OnChangeSave(bool waitReload)
	{
		// The InitialLogined check lets later save changes pass through without loading again;
		// with waitReload the scene load is skipped.
		if(!Singleton<Game>.Instance.InitialLogined && Singleton<SocialNetwork>.Instance.IsLogined())
		{
			Singleton<Game>.Instance.InitialLogined = true;
			if(!waitReload) Game.LoadLevel("WIC_MainMenu");
		}
	}

	[Signal]
	void Login()
	{
		AnalyticsHelper.Event("Initial login", "login");
		
		if(!Singleton<SocialNetwork>.Instance.IsLogined())
			Singleton<SocialNetwork>.Instance.Login();
	}

	[Signal]
	void AsGuest()
	{
		AnalyticsHelper.Event("Initial login", "as guest");

		Singleton<Game>.Instance.InitialLogined = true;
		Game.LoadLevel("WIC_MainMenu");
	}
}
