// the game's social network client (VKHelper), as SocialNetwork uses it
public interface SocialInterface {
	string SocialPref();
	bool IsLogined { get; }
	void Login();
	void Logout();
	bool InviteFriends(string title, string message, string selected_uids, string objectID);
	bool SendMessages(string title, string message, string selected_uids, string objectID, bool send);
	void Share(string link, string linkName, string linkCaption, string linkDescription, string picture);
	void RequestSocialFriends();
	void RequestSocialUser();
}
