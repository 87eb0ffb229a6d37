/*
 * Fills a button slot with a friend's avatar and name and locks it, or resets it to an empty,
 * unlocked slot that shows the plus marker.
 */
using UnityEngine;

public class AskFriendPlank : ButtonBehaviour {

	public SpriteRenderer ava;
	public TextSetter text;
	public GameObject plust; 
	
	public void SetFriend (string uid) {
		SetAvatar(SocialNetwork.Instance.FriendAva(uid), uid);
		SetLocked(true);
		text.SetPrefix("name_", SocialNetwork.Instance.FriendName(uid), string.Empty, string.Empty);
		plust.SetActive(false);
	}
	
	public void ToDefault () {
		ava.sprite = null;
		SetLocked(false);
		text.SetPrefix(string.Empty, string.Empty, string.Empty, string.Empty);
		plust.SetActive(true);
	}
	
	public void SetAvatar (string ava, string uid) {
		// The sprite is assigned later, when NetworkHelper calls back onImageLoaded.
		NetworkHelper.Instance.LoadSprite(ava, onImageLoaded, string.Empty, true, "uid_" + uid);
	}

	public void onImageLoaded (Sprite sprite) {
		ava.sprite = sprite;
	}

}
