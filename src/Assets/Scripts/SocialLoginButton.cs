/*
 * Login and logout toggle. A click logs in when logged out, or calls the notification window's
 * SocialLogout when logged in. Two text effects replay with swapped captions whenever the login
 * state or language changes.
 */
using UnityEngine;

public class SocialLoginButton : TransformHelper {

	public EffectManager appearText;
	public EffectManager disappearText;
	public bool currState;

	

	public static void CheckLoginStatic(){
		if (Singleton<SocialNetwork>.Instance.IsLogined()) {
			if (LastWindowBehavior<WindowNotification>.Last()!=null) LastWindowBehavior<WindowNotification>.Last().SocialLogout();
		} else {
			Singleton<SocialNetwork>.Instance.Login();
		}
	}
	[Signal]
	private void checkLogin(){
		CheckLoginStatic();
	}
	public static void SocialLogout(){
		Singleton<SocialNetwork>.Instance.Logout();
	}
	void Start (){
		try {
			currState= Singleton<SocialNetwork>.Instance.IsLogined();
			UpdateAnimState();
			// Subscribed in Start and removed only in OnDestroy, so they stay active while the
			// object is disabled.
			SocialNetwork.OnLoginedIn+=OnSocialLoginedIn;
			TextManager.OnSetLanguage+= UpdateAnimState;
		}catch {
			Logging.LogWarning("[SocialLoginButton] Start dropped");
		}
	}
	void OnDestroy(){
		SocialNetwork.OnLoginedIn-=OnSocialLoginedIn;
		TextManager.OnSetLanguage-= UpdateAnimState;
	}
	void OnSocialLoginedIn(bool result){
		// Ignores results matching the shown state, so repeated login events don't restart the
		// animation.
		if (currState==result) return;
		currState=result;
		UpdateAnimState();
	}
	
	void UpdateAnimState(){
		appearText.ResetAnimation();
		disappearText.ResetAnimation();
		
		// When logged in, the logout caption appears and the login caption disappears. When logged
		// out, the roles are reversed.
		if (currState) {
			disappearText.SetText(Singleton<TextManager>.Instance.GetText("fb_login",string.Empty,string.Empty,string.Empty,string.Empty,string.Empty,true));
			appearText.SetText(Singleton<TextManager>.Instance.GetText("fb_logout",string.Empty,string.Empty,string.Empty,string.Empty,string.Empty,true));
		} else {
			appearText.SetText(Singleton<TextManager>.Instance.GetText("fb_login",string.Empty,string.Empty,string.Empty,string.Empty,string.Empty,true));
			disappearText.SetText(Singleton<TextManager>.Instance.GetText("fb_logout",string.Empty,string.Empty,string.Empty,string.Empty,string.Empty,true));
		}
		appearText.PlayAnimation(0f);
		disappearText.PlayAnimation(0f);
	}
}
