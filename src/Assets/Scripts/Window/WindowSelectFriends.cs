/*
 * Lets the player pick friends from the logged-in social user's friend list and ask them for lives
 * or keys. RequestLives or RequestKeys checks the login, sets currBox to "life" or "key" and calls
 * showWindow. showWindow then rebuilds one MailItem per friend, each tagged with that kind. Ask
 * sends the selected friend IDs to the server endpoint for the current kind, hides the related
 * windows, sends invites and closes. currBox is shared state read by analytics, item data and
 * TrackName, so it must be set before showWindow runs.
 */
using UnityEngine;
using System.Collections.Generic;

public class WindowSelectFriends : LastWindowBehavior<WindowSelectFriends>
{
	public MailItem mailItem;
	public ScrolledContainer mailsGroup;
	public TextSetter CheckAllText;
	public GameObject CheckAllIndicator;

	private bool checkAllState = false;
	private string currBox = string.Empty;
	protected List<MailItem> mailItems = new List<MailItem>();

	private void SetCheckAll(bool value)
	{
		// The stored flag is the state the next CheckAll press will apply, and the indicator and
		// text prefix show that pending state.
		checkAllState = value;
		if (CheckAllIndicator != null)
			CheckAllIndicator.SetActive(checkAllState);
		if (CheckAllText != null)
			CheckAllText.SetPrefix(checkAllState ? "on_" : "off_", string.Empty, string.Empty, string.Empty);

	}

	public override void Awake()
	{
		try
		{
			base.Awake();
			Common.PrepareInstanciate(mailItem);
		}
		catch
		{
			Logging.LogWarning("[WindowSelectFriends] Awake dropped");
		}
	}

	[Signal]
	void CheckAll()
	{
		string str = checkAllState ? "check all" : "uncheck all";
		AnalyticsHelper.Event(name, currBox, str);
		// Every item gets the pending state, then the flag flips, so presses alternate. After
		// showWindow the flag is false, so the first press clears all items and the second selects
		// all.
		foreach (MailItem i in mailItems)
			i.Selected = checkAllState;
		SetCheckAll(!checkAllState);
	}

	[Signal]
	void Ask()
	{
		AnalyticsHelper.Event(name, currBox, "ask");
		// The server request and the invites both read the current selection from mailItems, so
		// they run before hideWindow.
		if (currBox == "life")
		{
			RequestAskLives();
			if (WindowNoLives.Last() != null)
				WindowNoLives.Last().hideWindow();
			AnalyticsHelper.Event(
				"Lives add",
				WindowNoLives.Level(true),
				"help"
			);
		}
		else if (currBox == "key")
		{
			RequestAskKeys();
			if (LastWindowBehavior<WindowOpenPuzzle>.Last() != null)
				LastWindowBehavior<WindowOpenPuzzle>.Last().hideWindow();
			if (WindowOpenPuzzleNow.Last() != null)
				WindowOpenPuzzleNow.Last().hideWindow();
			if (LastWindowBehavior<WindowRequestKey>.Last() != null)
				LastWindowBehavior<WindowRequestKey>.Last().hideWindow();
		}
		// Invites are sent for any currBox, including the empty value, using the same selected
		// data.
		WindowHelpYourFriends.SendInvites("help_", SelectedMails());
		hideWindow();
	}

	[Signal]
	public override void hideWindow()
	{
		base.hideWindow();
		// Swiping stays off while hidden and is turned back on only at the end of showWindow.
		mailsGroup.SwipeActive(false);
	}

	[Signal]
	public override void showWindow()
	{
		base.showWindow();

		// Every show discards the previous items and resets check-all. Without a social user it
		// returns with an empty list and swiping left off.
		SetCheckAll(false);
		mailsGroup.Clear();
		mailItems.Clear();
		SocialUser user = SocialNetwork.Instance.User;
		if (user == null)
			return;

		mailsGroup.SetItemSize(0.85f);
		foreach (SocialFriend friend in user.Friends)
		{
			MailItem mail = (MailItem)Instantiate(mailItem);
			mail.Transform.parent = mailsGroup.scroll;
			bool add = false;
			// The position comes from the item's index, which is the count before adding. When add
			// comes back true, the container is told about that position.
			Vector3 pos = SharedConfig.FriendPositionDelta(mailItems.Count, ref add);
			mail.Transform.localPosition = pos;
			if (add)
				mailsGroup.OnAddedItem(pos);
			WindowHelpYourFriends.RequestsData requestData;
			requestData = new WindowHelpYourFriends.RequestsData();
			requestData.UID = friend.UserID;
			// Each item records the kind that is current at show time.
			requestData.Item = currBox;
			mail.Data = requestData;
			mail.SetAvatar(
				SocialNetwork.Instance.FriendAva(friend.UserID, false),
				friend.UserID);

			string name = SocialNetwork.Instance.FriendName(friend.UserID, true, false, false);
			if (mail.text1 != null)
				mail.text1.SetText(name);

			string subname = SocialNetwork.Instance.FriendName(friend.UserID, false, true, false);
			if (mail.text2 != null)
				mail.text2.SetText(subname);

			mailItems.Add(mail);
		}
		// Borders are computed once, after all items are placed.
		mailsGroup.CalcBorders();
		mailsGroup.SwipeActive(true);
	}

	public override void TrackShowWindow()
	{
		AnalyticsHelper.Event(name, currBox, "show");
	}

	public override void TrackHideWindow()
	{
		AnalyticsHelper.Event(name, currBox, "close");
	}

	// Public api
	public void RequestLives()
	{
		// When not logged in, a login is started and the window is not shown, so the caller must
		// request again afterwards.
		if (!SocialNetwork.Instance.IsLogined())
		{
			// Try login
			AnalyticsHelper.Event(name, currBox, "request lives not logined");
			SocialNetwork.Instance.Login();
			return;
		}
		currBox = "life";
		showWindow();
	}

	public void RequestKeys()
	{
		if (!SocialNetwork.Instance.IsLogined())
		{
			// Try login
			AnalyticsHelper.Event(name, currBox, "request keys not logined");
			SocialNetwork.Instance.Login();
			return;
		}
		currBox = "key";
		showWindow();
	}

	// App Logic
	private List<WindowHelpYourFriends.RequestsData> SelectedMails()
	{
		// Result order follows mailItems, which is the friend list order.
		List<WindowHelpYourFriends.RequestsData> result = new List<WindowHelpYourFriends.RequestsData>();
		foreach (MailItem i in mailItems)
		{
			if (i.Selected)
				result.Add(i.Data);
		}
		return result;
	}

	private void RequestAskLives()
	{
		Dictionary<string, object> data = new Dictionary<string, object>();
		List<string> from = WindowHelpYourFriends.SelectedUIDs(SelectedMails(), "life");
		data["from"] = from;
		data["group"] = SaveManager.Instance.Group;

		string url = "/user/request_life/" + SaveManager.Instance.UID;
		// GetAskLives has an empty body, so the server response is ignored.
		NetworkHelper.Instance.SendRequest(url, GetAskLives, true, data);
	}

	private void GetAskLives(Dictionary<string, object> data) { }

	private void RequestAskKeys()
	{
		Dictionary<string, object> data = new Dictionary<string, object>();
		List<string> from = WindowHelpYourFriends.SelectedUIDs(SelectedMails(), "key");
		data["from"] = from;
		data["group"] = SaveManager.Instance.Group;

		string url = "/user/request_key/" + SaveManager.Instance.UID;
		NetworkHelper.Instance.SendRequest(url, GetAskKeys, true, data);
	}

	private void GetAskKeys(Dictionary<string, object> data) { }

	public override string TrackName()
	{
		// The tracking name depends on currBox, with a generic name when it is neither kind.
		if (currBox == "life")
			return "Window select friends lifes";
		else if (currBox == "key")
			return "Window select friends keys";

		return "Window select friends";
	}
}
