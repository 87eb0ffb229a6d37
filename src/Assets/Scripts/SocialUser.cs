using System.Collections.Generic;

// the signed-in player and the friends
public class SocialUser : SocialFriend {
	private List<SocialFriend> friends = new List<SocialFriend>();

	public SocialUser(Dictionary<string, object> data) : base(data) {}

	public List<SocialFriend> Friends { get { return friends; } }

	public SocialFriend Friend(string uid) {
		return friends.Find(f => f.UserID == uid);
	}

	// the friend plays the game
	public bool AppFriend(string uid) {
		SocialFriend f = Friend(uid);
		return f != null && f.InGame;
	}
}
