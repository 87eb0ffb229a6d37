using System.Collections.Generic;

// a person on the social network: {"id":"1001","first_name":"Ivan","last_name":"Petrov","photo":"<avatar url>"}
public class SocialFriend {
	public SocialFriend(Dictionary<string, object> data) {
		Read(data);
	}

	public void Read(Dictionary<string, object> data) {
		UserID = data.GetValueS("id");
		FirstName = data.GetValueS("first_name");
		LastName = data.GetValueS("last_name");
		Ava = data.GetValueS("photo");
	}

	// the social id, without the game's prefix
	public string UserID { get; private set; }
	public string FirstName { get; private set; }
	public string LastName { get; private set; }
	public string Ava { get; private set; }
	// plays the game
	public bool InGame { get; set; }
}
