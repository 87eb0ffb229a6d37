/*
 * Fetches three mailboxes from the server for the current user: friend requests, received lives
 * and keys. It filters each into a RequestsData list and shows a window with one selectable
 * MailItem row per entry. RequestMails sends three independent requests. Each response handler
 * fills its list, raises OnMailChanged and calls RefreshBox, which picks a display mode in the
 * order requests, inbox, keys. TryShowMails then opens the window when AutoShowAvailable allows.
 * Accept sends the selected entries back to the server and clears the local list until the refetch
 * arrives. boxState drives display, text prefixes and analytics, so it must be set before
 * showWindow builds the rows.
 */
using UnityEngine;
using System.Collections.Generic;

public class WindowHelpYourFriends : LastWindowBehavior<WindowHelpYourFriends>
{
	/// <summary>
	/// One mail entry, holding the other user's id and the item kind; ReadMails keeps only entries
	/// with a non-empty UID and an Item of BOX_LIVES or BOX_KEYS.
	/// </summary>
	public struct RequestsData
	{
		public string UID;
		public string Item;
	};

	/// <summary>
	/// GetInbox fills this with Item always BOX_LIVES and GetKeys fills keys with BOX_KEYS, while
	/// requests takes its item kind from each server entry.
	/// </summary>
	protected List<RequestsData> inbox = new List<RequestsData>();
	protected List<RequestsData> keys = new List<RequestsData>();
	protected List<RequestsData> requests = new List<RequestsData>();
	/// <summary>
	/// Rows of the list currently on screen; showWindow rebuilds them, and CheckAll and
	/// SelectedMails read their Selected flags.
	/// </summary>
	protected List<MailItem> mailItems = new List<MailItem>();

	public const string BOX_LIVES = "life";
	public const string BOX_KEYS = "key";
	
	public AutoPanel MailButton;
	public TextSetter MailCount;

	public TextSetter Title1Text;
	public TextSetter Title2Text;
	public TextSetter CheckAllText;
	public TextSetter AcceptText;

	public MailItem mailItem;
	public ScrolledContainer mailsGroup;
	public GameObject CheckAllIndicator;

	/// <summary>
	/// Holds the value the next CheckAll press applies to every row; showWindow sets it to false,
	/// so the first press after opening deselects all rows and flips it to true.
	/// </summary>
	bool checkAllState;
	bool inboxShowed;
	bool requestsShowed;
	
	int boxState; // 0 - none, 1 - requests, 2 - inbox, 3 - keys

	/// <summary>
	/// Returns the list itself rather than a copy, so callers see later clears and refills.
	/// </summary>
	public List<RequestsData> Keys()
	{
		return keys;
	}
	
	void SetCheckAll(bool value)
	{
		try
		{
			checkAllState = value;
			CheckAllIndicator.SetActive(checkAllState);
			// Builds a text prefix from mode and state; for example boxState 2 with true gives
			// "inbox_on_", and boxState 0 gives only "on_" or "off_".
			string pr = boxState == 1 ? "requests_" : boxState == 2 ? "inbox_" : boxState == 3 ? "keys_" : string.Empty;
			pr += checkAllState ? "on_" : "off_";
			CheckAllText.SetPrefix(pr);
		}
		catch { Logging.LogWarning("[WindowHelpYourFriends] SetCheckAll dropped"); } 
	}
	
	/// <summary>
	/// Analytics label for the current mode; empty when boxState is 0.
	/// </summary>
	string StrBoxState()
	{
		   if(boxState == 1) return "requests";
		   else if(boxState == 2) return "inbox";
		   else if(boxState == 3) return "keys";
		   return string.Empty;
	}

	[Signal]
	void CheckAll()
	{
		try
		{
			string act = checkAllState ? "check all" : "uncheck all";
			AnalyticsHelper.Event(name, act, StrBoxState());
			foreach(MailItem mi in mailItems) mi.Selected = checkAllState;
			SetCheckAll(!checkAllState);
		}
		catch { Logging.LogWarning("[WindowHelpYourFriends] CheckAll dropped"); } 
	}
	
	[Signal]
	void Accept()
	{
		try
		{
			AnalyticsHelper.Event(name, "accept", StrBoxState());

			// With boxState 3 nothing is sent here and the window just hides; keys are accepted
			// through the static RequestAcceptKeys.
			if(boxState == 1) RequestAcceptRequests();
			else if(boxState == 2) RequestAcceptInbox();

			hideWindow();
		}
		catch { Logging.LogWarning("[WindowHelpYourFriends] Accept dropped"); } 
	}

	public override void Awake()
	{
		try
		{
			base.Awake();
			Common.PrepareInstanciate(mailItem);
		}
		catch { Logging.LogWarning("[WindowHelpYourFriends] Awake dropped"); } 
	}

	/// <summary>
	/// Clearing both shown flags lets each non-empty box auto-open again. The three responses may
	/// arrive in any order, and each one calls RefreshBox.
	/// </summary>
	public void RequestMails()
	{
		inboxShowed = false;
		requestsShowed = false;
		boxState = 0; // reset all displayed mails
		RequestRequests();
		RequestInbox();
		RequestKeys();
	}

	/// <summary>
	/// In idOnly mode each element is taken as the sender id and tagged with the given item;
	/// otherwise it must be a dictionary with "id" and "item". Entries are appended, never cleared
	/// here, and an element that fails to cast is logged and skipped without stopping the loop. For
	/// example, {"id":"u1","item":"life"} is kept, while an item of "coin" is dropped.
	/// </summary>
	void ReadMails(List<object> box, ref List<RequestsData> target, bool idOnly, string item)
	{
		foreach(var iti in box)
		{
			try
			{
				RequestsData data = new RequestsData();
				if(idOnly) 
				{
					data.UID = iti.ToString(); 
					data.Item = item;
				}
				else 
				{
					var itd = (Dictionary<string, object>)iti;
					data.UID = itd.GetValueS("id");
					data.Item = itd.GetValueS("item");
				}
				if(data.UID == string.Empty || (data.Item != BOX_LIVES && data.Item != BOX_KEYS)) continue;
				target.Add(data);
			}
			catch { Logging.LogWarning("[WindowHelpYourFriends] ReadMails dropped"); } 
		}
	}

	void callOnMailChanged()
	{
		try
		{
			if(OnMailChanged != null) OnMailChanged();
		}
		catch { Logging.LogWarning("[WindowHelpYourFriends] OnMailChanged dropped"); } 
	}
	
	/// <summary>
	/// The list is cleared before sending, so stale entries vanish even if the response never
	/// parses.
	/// </summary>
	void RequestRequests()
	{
		try
		{
			requests.Clear();
			string rt = "/user/requests/" + Singleton<SaveManager>.Instance.UID;
			Singleton<NetworkHelper>.Instance.SendRequest(rt, GetRequests);
		}
		catch { Logging.LogWarning("[WindowHelpYourFriends] RequestRequests dropped"); } 
	}
	
	void GetRequests(Dictionary<string, object> data)
	{
		try
		{
			// The cast throws if the "requests" key is missing or not a list. The catch counts the
			// drop and retries after one second through Invoke by method name, so renaming
			// RequestRequests silently stops the retry.
			List<object> box = (List<object>)data["requests"];
			// Clearing again on arrival means only the latest response's entries remain if several
			// requests overlap.
			requests.Clear();
			ReadMails(box, ref requests, false, string.Empty);
			callOnMailChanged();
			RefreshBox();
		}
		catch
		{
			Logging.LogWarning("[WindowHelpYourFriends] GetRequests dropped");
			Singleton<StatInformer>.Instance.RequestsDropped ++;
			Invoke("RequestRequests", 1.0f);
		} 
	}

	void RequestInbox()
	{
		try
		{
			inbox.Clear();
			string rt = "/user/inbox/" + Singleton<SaveManager>.Instance.UID;
			Singleton<NetworkHelper>.Instance.SendRequest(rt, GetInbox);
		}
		catch { Logging.LogWarning("[WindowHelpYourFriends] RequestInbox dropped"); } 
	}
	
	void GetInbox(Dictionary<string, object> data)
	{
		try
		{
			List<object> box = (List<object>)data["inbox"];
			// Inbox entries arrive as bare ids and are all tagged as lives.
			ReadMails(box, ref inbox, true, BOX_LIVES);
			callOnMailChanged();
			RefreshBox();
		}
		catch
		{
			Logging.LogWarning("[WindowHelpYourFriends] GetInbox dropped");
			Singleton<StatInformer>.Instance.RequestsDropped ++;
			Invoke("RequestInbox", 1.0f);
		}
	}

	void RequestKeys()
	{
		try
		{
			keys.Clear();
			string rt = "/user/keys/" + Singleton<SaveManager>.Instance.UID;
			Singleton<NetworkHelper>.Instance.SendRequest(rt, GetKeys);
		}
		catch { Logging.LogWarning("[WindowHelpYourFriends] RequestKeys dropped"); } 
	}
	
	void GetKeys(Dictionary<string, object> data)
	{
		try
		{
			List<object> box = (List<object>)data["keys"];
			// Key entries arrive as bare ids and are all tagged as keys.
			ReadMails(box, ref keys, true, BOX_KEYS);
			callOnMailChanged();
			RefreshBox();
		}
		catch
		{
			Logging.LogWarning("[WindowHelpYourFriends] GetKeys dropped");
			Singleton<StatInformer>.Instance.RequestsDropped ++;
			Invoke("RequestKeys", 1.0f);
		}
	}

	/// <summary>
	/// Chooses the mode by priority and shows the counter and mail button. For example, 0 requests
	/// and 3 inbox entries give boxState 2, a counter of "3" and a visible button. Keys alone give
	/// boxState 3 but amount 0, so the button hides.
	/// </summary>
	void RefreshBox()
	{
		try
		{
			int amount = 0;
			boxState = 0;
			if(requests.Count > 0) { boxState = 1; amount = requests.Count; }
			else if(inbox.Count > 0)  { boxState = 2; amount = inbox.Count; }
			else if(keys.Count > 0)  { boxState = 3; } 

			if(MailCount != null) MailCount.SetText(amount.ToString());

			if(amount > 0) { if(MailButton != null) MailButton.SetHided(false); } 
			else { if(MailButton != null) MailButton.SetHided(true); }

			TryShowMails();
		}
		catch { Logging.LogWarning("[WindowHelpYourFriends] RefreshBox dropped"); } 
	}

	/// <summary>
	/// Static counter of active locks shared by all instances; auto-show is allowed only while it
	/// is zero.
	/// </summary>
	static int lockedAutoShow = 0;

	/// <summary>
	/// Each true call should be paired with a false call, and the counter is clamped at zero. When
	/// it reaches zero the last instance retries showing mail. Two other windows are nudged to
	/// auto-show on every call.
	/// </summary>
	public static void ChangeLockAutoShow(bool value)
	{
		if(value) lockedAutoShow ++;
		else lockedAutoShow --;
		if(lockedAutoShow < 0) lockedAutoShow = 0;
		if(lockedAutoShow == 0)
		{
			if(Last() != null) Last().TryShowMails();
		}
		WindowAdReward.TryAutoShow();
		WindowWhatchVideo.TryAutoShow();
	}
	
	/// <summary>
	/// Drops all locks at once without triggering any window to show.
	/// </summary>
	public static void ResetLockAutoShow()
	{
		lockedAutoShow = 0;
	}
	
	public static bool AutoShowAvailable()
	{
		if(lockedAutoShow > 0) return false;
		if(!WindowBase.EmptyWindowsStack()) return false;
		if(Singleton<SceneLoader>.Instance.OnWaitLoadLevel()) return false;
		if(Singleton<TutorialManager>.Instance.VisiblePuzzleTutorial() || Singleton<TutorialManager>.Instance.VisibleRulesTutorial()) return false;
		return true;
	}

	/// <summary>
	/// The requests and inbox windows open at most once per RequestMails cycle through their flags,
	/// while keys defer to WindowRequestKey on every call.
	/// </summary>
	void TryShowMails()
	{
		try
		{
			if(!AutoShowAvailable()) return;
			if(!requestsShowed && boxState == 1) { requestsShowed = true; showWindow(); return; }
			if(!inboxShowed && boxState == 2) { inboxShowed = true; showWindow(); return; }
			if(boxState == 3) { if(WindowRequestKey.Last() != null) WindowRequestKey.Last().TryShowMails(); return; }
		}
		catch { Logging.LogWarning("[WindowHelpYourFriends] TryShowMails dropped"); } 
	}

	/// <summary>
	/// Splits the selected rows by item kind: life entries go to send_life and key entries to
	/// send_key, both in prefixed game-id form. Invites or messages for the same selection follow.
	/// The local list clears at once, and each server reply refetches requests.
	/// </summary>
	void RequestAcceptRequests()
	{
		try
		{
			List<RequestsData> mails = SelectedMails();
			List<string> UIDs = SelectedUIDs(mails, BOX_LIVES, true, true, true);
			if(UIDs.Count > 0)
			{
				var data = new Dictionary<string, object>();
				data["to"] = UIDs;
				data["group"] = Singleton<SaveManager>.Instance.Group;
				string rt = "/user/send_life/" + Singleton<SaveManager>.Instance.UID;
				Singleton<NetworkHelper>.Instance.SendRequest(rt, GetAcceptRequests, true, data);
			}
			
			List<string> UIDs2 = SelectedUIDs(mails, BOX_KEYS, true, true, true);
			if(UIDs2.Count > 0)
			{
				var data2 = new Dictionary<string, object>();
				data2["to"] = UIDs2;
				data2["group"] = Singleton<SaveManager>.Instance.Group;
				string rt2 = "/user/send_key/" + Singleton<SaveManager>.Instance.UID;
				Singleton<NetworkHelper>.Instance.SendRequest(rt2, GetAcceptRequests, true, data2);
			}

			SendInvites("send_", mails, true);

			requests.Clear();
			RefreshBox();
		}
		catch { Logging.LogWarning("[WindowHelpYourFriends] RequestAcceptRequests dropped"); } 
	}
	
	void GetAcceptRequests(Dictionary<string, object> data)
	{
		RequestRequests();
	}
	
	/// <summary>
	/// Only life entries are accepted. Lives are added locally by the number of ids before the
	/// server replies, and with nothing selected it returns early, leaving the inbox intact.
	/// </summary>
	void RequestAcceptInbox()
	{
		try
		{
			List<string> UIDs = SelectedUIDs(SelectedMails(), BOX_LIVES, true, true, true);
			if(UIDs.Count == 0) return;

			var data = new Dictionary<string, object>();
			data["ids"] = UIDs;
				data["group"] = Singleton<SaveManager>.Instance.Group;
			string rt = "/user/accept_life/" + Singleton<SaveManager>.Instance.UID;
			Singleton<NetworkHelper>.Instance.SendRequest(rt, GetAcceptInbox, true, data);

			Singleton<SaveManager>.Instance.IncLives(UIDs.Count, false);
			inbox.Clear();
			RefreshBox();
		}
		catch { Logging.LogWarning("[WindowHelpYourFriends] RequestAcceptRequests dropped"); } 
	}
	
	void GetAcceptInbox(Dictionary<string, object> data)
	{
		RequestInbox();
	}
	
	/// <summary>
	/// Static, so other windows can call it without an instance. It sends no ids, clears the local
	/// key list if an instance exists, and refetches keys when the server replies.
	/// </summary>
	public static void RequestAcceptKeys()
	{
		try
		{
			string rt = "/user/use_keys/" + Singleton<SaveManager>.Instance.UID;
			Singleton<NetworkHelper>.Instance.SendRequest(rt, GetAcceptKeys);
			if(Last() != null)
			{
				Last().keys.Clear();
				Last().RefreshBox();
			}
		}
		catch { Logging.LogWarning("[WindowHelpYourFriends] RequestAcceptKeys dropped"); } 
	}
	
	static void GetAcceptKeys(Dictionary<string, object> data)
	{
		if(Last() != null) Last().RequestKeys();
	}

	/// <summary>
	/// Collects the data of selected rows in display order; a failure yields an empty list.
	/// </summary>
	List<RequestsData> SelectedMails()
	{
		try
		{
			List<RequestsData> mails = new List<RequestsData>();
			foreach(MailItem mi in mailItems) if(mi.Selected) mails.Add(mi.Data);
			return mails;

		}
		catch { Logging.LogWarning("[WindowHelpYourFriends] SendInvites dropped"); return new List<RequestsData>(); }
	}

	/// <summary>
	/// Selected friends who are not in the app get an invite dialog, using raw social ids. If any
	/// exist, no messages are sent in this call, even to in-app friends. Otherwise in-app friends
	/// get one message batch per item kind, using text keys like prefix "send_" giving
	/// "send_message_title".
	/// </summary>
	public static void SendInvites(string prefix, List<RequestsData> mails, bool send = false)
	{
		try
		{
			string level = "Level " + Singleton<SaveManager>.Instance.GetMaxLevelStr();
			List<string> UIDsInvite = SelectedUIDs(mails, string.Empty, false, false, true);
			if(UIDsInvite.Count > 0)
			{
				AnalyticsHelper.Event("Invite friend", level, string.Empty, UIDsInvite.Count);
				
				Singleton<SocialNetwork>.Instance.InviteFriends(
				Singleton<TextManager>.Instance.GetText(prefix + "invite_title"), 
				Singleton<TextManager>.Instance.GetText(prefix + "invite_message"), string.Join(";", UIDsInvite.ToArray()), "INVITE_OBJECT_ID");
			}
			else
			{
				string[] itms = new string[] { BOX_LIVES, BOX_KEYS };
				string[] scns = new string[] { "LIFE_OBJECT_ID", "KEY_OBJECT_ID" };
				for(int i = 0; i < itms.Length; ++i)
				{
					string itm = itms[i];
					string scn = scns[i];
					List<string> UIDsMessages = SelectedUIDs(mails, itm, false, true, false);
					if(UIDsMessages.Count > 0)
					{
						AnalyticsHelper.Event("Ask friend", level, string.Empty, UIDsMessages.Count);
						
						Singleton<SocialNetwork>.Instance.SendMessages(
						Singleton<TextManager>.Instance.GetText(prefix + "message_title"), 
						Singleton<TextManager>.Instance.GetText(prefix + "message_message"), string.Join(";", UIDsMessages.ToArray()), scn, send);
					}
				}
			}

		}
		catch { Logging.LogWarning("[WindowHelpYourFriends] SendInvites dropped"); }
	}

	/// <summary>
	/// Strips the social prefix, filters by app membership when a social user exists and re-adds
	/// the prefix if gameUID is set. For example, with prefix "p:", UID "p:42" becomes "42", then
	/// "p:42" again when gameUID is true. A UID shorter than the prefix makes Substring throw,
	/// which returns an empty list for the whole call.
	/// </summary>
	public static List<string> SelectedUIDs(List<RequestsData> mails, string item, bool gameUID = true, bool inGame = true, bool outGame = true)
	{
		try
		{
			List<string> UIDs = new List<string>();

			SocialUser su = Singleton<SocialNetwork>.Instance.User;
			string pref = Singleton<SaveManager>.Instance.SocialPref();
			foreach(var mail in mails)
			{
				// An empty item matches every entry.
				if(item == string.Empty || mail.Item == item)
				{
					string friend = mail.UID;
					int len = pref.Length;
					if(friend.Substring(0, len) == pref) friend = friend.Substring(len, friend.Length - len);
					if(su != null)
					{
						if(!inGame && su.AppFriend(friend)) continue;
						if(!outGame && !su.AppFriend(friend)) continue;
					}
					if(gameUID) friend = pref + friend;
					UIDs.Add(friend);
				}
			}
			return UIDs;

		}
		catch(System.Exception e) 
		{ 
			Logging.LogWarning("[WindowHelpYourFriends] SelectedUIDs dropped\n" + e.StackTrace); 
			return new List<string>();
		}
	}

	public delegate void MailAction();
	/// <summary>
	/// Static and raised after each mailbox response is parsed, so subscribers need no reference to
	/// an instance.
	/// </summary>
	public static event MailAction OnMailChanged;

	[Signal]
	public override void hideWindow()
	{
		base.hideWindow();
		// Swiping is turned off so the hidden list stops taking input; showWindow turns it on
		// again after building rows.
		mailsGroup.SwipeActive(false);
	}

	[Signal]
	public override void showWindow()
	{
		try
		{
			base.showWindow();
			Logging.Log("[WindowHelpYourFriends] showWindow");

			string pref = boxState == 1 ? "requests_" : boxState == 2 ? "inbox_" : boxState == 3 ? "keys_" : string.Empty;
			if(Title1Text != null) Title1Text.SetPrefix(pref);
			if(Title2Text != null) Title2Text.SetPrefix(pref);
			if(AcceptText != null) AcceptText.SetPrefix(pref);
			SetCheckAll(false);
			mailsGroup.Clear();
			mailItems.Clear();
			List<RequestsData> mails = boxState == 1 ? requests : boxState == 2 ? inbox : boxState == 3 ? keys : null;
			if(mails == null || mails.Count == 0) 
			{ Logging.LogWarning("[WindowHelpYourFriends] showWindow with empty mails"); return; }
			mailsGroup.SetItemSize(1.0f);
			foreach(var data in mails)
			{
				MailItem mi = (MailItem)Instantiate(mailItem);
				mi.Transform.parent = mailsGroup.scroll;
				// The position depends on the row index, so on-screen order matches list order.
				Vector3 sdp = SharedConfig.MailPositionDelta(mailItems.Count);
				mi.Transform.localPosition = sdp;
				mailsGroup.OnAddedItem(sdp);

				mi.Data = data;
				string socialName = Singleton<SocialNetwork>.Instance.FriendName(data.UID);
				mi.SetAvatar(Singleton<SocialNetwork>.Instance.FriendAva(data.UID), data.UID);

				string prefix = pref;
				if(mi.live != null) mi.live.SetActive(false);
				if(mi.key != null) mi.key.SetActive(false);
				// Row text prefixes stack the item onto the mode, for example "life_" plus
				// "inbox_" gives "life_inbox_".
				if(data.Item == BOX_LIVES)
				{ prefix = "life_" + prefix; if(mi.live != null) mi.live.SetActive(true); }
				if(data.Item == BOX_KEYS)
				{ prefix = "key_" + prefix; if(mi.key != null) mi.key.SetActive(true); }
				
				if(mi.text1 != null) mi.text1.SetPrefix(prefix, data.UID, socialName);
				if(mi.text2 != null) mi.text2.SetPrefix(prefix, data.UID, socialName);
				
				mailItems.Add(mi);
			}
			// Borders are computed only after all rows are added, so scrolling covers the full
			// list.
			mailsGroup.CalcBorders();
			mailsGroup.SwipeActive(true);
			Logging.Log("[WindowHelpYourFriends] showWindow compleated");
		}
		catch { Logging.LogWarning("[WindowHelpYourFriends] showWindow dropped"); } 
	}

	public override void TrackShowWindow()
	{
		AnalyticsHelper.Event(name, "show", StrBoxState());
	}
	
	public override void TrackHideWindow()
	{
		AnalyticsHelper.Event(name, "close", StrBoxState());
	}

	public override string TrackName()
	{
		// boxState 0 and 1 both report the help-your-friends name.
		return boxState == 2 ? "Window accept lifes" : boxState == 3 ? "Window accept keys" : "Window help your friends";
	}
}
