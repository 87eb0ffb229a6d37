/*
 * Shows a top list of friends' scores for one stage and level, along with a social login prompt
 * and a loading indicator. Login changes, friend refreshes and SetLevel all lead to
 * UpdateAnimState, which sets the visible widgets, hides every row and, once a level is known,
 * asks the server for the list. GetLB fills the rows from the reply, and any parse failure is
 * logged and counted instead of being thrown.
 */
using System.Collections.Generic;
using UnityEngine;

public class LeaderboardPanel : MonoBehaviour
{
    private bool afterWin = false;
    public GameObject loading;
    public GameObject fbLogin;
    protected bool currState = false;
    public List<LeaderboardItem> places;

    /// <summary>
    /// Both values stay at -1 until SetLevel is called, and no request is sent before then.
    /// </summary>
    private int stage = -1;
    private int level = -1;

    void Awake()
    {
	    try
	    {
            currState = Singleton<SocialNetwork>.Instance.IsLogined();
            UpdateAnimState();
            SocialNetwork.OnLoginedIn += OnSocialLoginedIn;
            SocialNetwork.OnRefreshedFriends += OnRefreshedFriends;
        }
        catch
	    {
		    Logging.LogWarning("[LeaderboardPanel] Awake dropped");
	    }
    }

    void OnDestroy()
    {
        SocialNetwork.OnLoginedIn -= OnSocialLoginedIn;
        SocialNetwork.OnRefreshedFriends -= OnRefreshedFriends;
    }

    void OnSocialLoginedIn(bool result)
    {
        // A repeated login result with the same value causes neither a redraw nor a new request.
        if (currState != result)
        {
            currState = result;
            UpdateAnimState();
        }
    }

    void OnRefreshedFriends()
    {
        UpdateAnimState();
    }

    public void SetLevel(int _stage, int _level, bool _afterWin)
    {
        stage = _stage;
        level = _level;
        afterWin = _afterWin;
        UpdateAnimState();
    }

    private void UpdateAnimState()
    {
        if (fbLogin != null)
        {
            fbLogin.SetActive(!currState);
        }

        if (loading != null)
        {
            // The spinner shows while logged in, because a request is about to be sent. It also
            // shows when there is no login button at all.
            loading.SetActive(currState || fbLogin == null);
        }

        HidePlaces();

        if (stage != -1 && level != -1)
        {
            RequestLB();
        }
    }

    void HidePlaces()
    {
        foreach (LeaderboardItem lb in places)
        {
            lb.gameObject.SetActive(false);
        }
    }

    private void RequestLB()
    {
        List<string> friends = Singleton<SocialNetwork>.Instance.Friends(true, true);
        Dictionary<string, object> extraData = new Dictionary<string, object>();
        extraData["friends"] = friends;
        extraData["group"] = Singleton<SaveManager>.Instance.Group;
        string url;
        // After a win, the "set" route also carries the best score as its fourth segment. The
        // "get" route has only three placeholders, so string.Format ignores the extra score
        // argument.
        if (afterWin)
            url = "/user/top/set/{0}/{1}/{2}/{3}";
        else
            url = "/user/top/get/{0}/{1}/{2}";

        url = string.Format(
            url,
            Singleton<SaveManager>.Instance.UID,
            stage.ToString(),
            level.ToString(),
            Singleton<SaveManager>.Instance.GetBestScores(
                PuzzleData.CalcID(stage, level)).ToString());
        Singleton<NetworkHelper>.Instance.SendRequest(url, GetLB, true, extraData);
    }
    
    void TestLB()
    {
        List<object> dicts = new List<object>();
        for (int i = 1; i < 5; ++i)
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict["id"] = "me";
            dict["place"] = i;
            dict["result"] = i * 100;
            dicts.Add(dict);
        }
        Dictionary<string, object> data = new Dictionary<string, object>();
        data["top"] = dicts;
        GetLB(data);
    }

    void GetLB(Dictionary<string, object> data)
    {
        try
        {            
            List<object> tops = data["top"] as List<object>;
            // Fills at most as many rows as the shorter of the reply and the places list. Extra
            // entries are ignored and unused rows stay hidden.
            for (int i = 0; i < tops.Count && i < places.Count; ++i)
            {
                Dictionary<string, object> lb = (Dictionary<string, object>)tops[i];
                string id = lb.GetValueS("id",string.Empty);
                // A missing place falls back to 999 and a missing result to 0.
                int place = (int)lb.GetValueL("place", 999);
                int score = (int)lb.GetValueL("result", 0);
                LeaderboardItem item = places[i];
                item.gameObject.SetActive(true);
                if (item.place != null)
                    item.place.SetText(place.ToString());
                if (item.score != null)
                    item.score.SetText(score.ToString());
                if (item.pname != null)
                    item.pname.SetText(Singleton<SocialNetwork>.Instance.FriendName(id, true, true, true));
                if (item.fname != null)
                    item.fname.SetText(Singleton<SocialNetwork>.Instance.FriendName(id, true, false, true));
                if (item.lname != null)
                    item.lname.SetText(Singleton<SocialNetwork>.Instance.FriendName(id, false, true, true));
                item.SetAvatar(Singleton<SocialNetwork>.Instance.FriendAva(id, true) , id);
            }

            if (loading != null)
            {
                loading.SetActive(false);
            }

        }
	    catch(System.Exception e)
	    {
		    Logging.LogWarning("[LeaderboardPanel] GetLB dropped\n" + e);
		    Singleton<StatInformer>.Instance.RequestsDropped++;
		    if (loading != null)
		    {
			    loading.SetActive(false);
		    }
	    }
    }
}
