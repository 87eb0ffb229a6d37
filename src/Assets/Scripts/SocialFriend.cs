using System.Collections.Generic;

// a person on the social network: {"id":"1001","first_name":"Ivan","last_name":"Petrov","photo":"<avatar url>"}
public class SocialFriend {
	private string userID;
	private string firstName;
	private string lastName;
	private string ava;

	public SocialFriend(Dictionary<string, object> data) {
		Read(data);
	}

	public void Read(Dictionary<string, object> data) {
		userID = data.GetValueS("id");
		firstName = data.GetValueS("first_name");
		lastName = data.GetValueS("last_name");
		ava = data.GetValueS("photo");
	}

	// the social id, without the game's prefix
	public string UserID { get { return userID; } }
	public string FirstName { get { return firstName; } }
	public string LastName { get { return lastName; } }
	public string Ava { get { return ava; } }
	// plays the game
	public bool InGame;
}
