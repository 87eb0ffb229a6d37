/*
 * Keeps the player profile. Every public field of SaveData is stored as one JSON string in
 * PlayerPrefs under "save", written and read back by reflection. Prepare loads the profile once,
 * then starts the other managers and saves. Later saves happen on pause, on quit, and in the few
 * methods that call Save. The accessors change the data and raise the change events, but most
 * don't save, so changes are stored at the next Save. Lives come back lazily from lastUsedLive
 * whenever they are read or changed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;
using MiniJSON;

public class SaveManager : Singleton<SaveManager> {
	public delegate void SaveAction();

	public static event SaveAction OnBoostsChanged;
	public static event SaveAction OnCoinsChanged;
	public static event SaveAction OnLivesChanged;
	public static event SaveAction OnOpenedChanged;
	public static event SaveAction OnOptionsChanged;
	public static event Action<bool> onChangeSaveAction; // the profile changed owner (social login); true = a reload follows

	const string SAVE_KEY = "save";
	public const int MAX_LIVES = 5;

	private SaveData data = new SaveData();
	private bool loaded;

	protected SaveManager() {}

	/// <summary>
	/// A throwing handler skips the rest of that event's handlers, but the caller carries on;
	/// AddCoins still finishes, for example.
	/// </summary>
	static void Call(SaveAction action) {
		try {
			if (action != null) action();
		} catch {
			Logging.LogWarning("[SaveManager] event dropped");
		}
	}

	// the one start-up call: load the profile, then start the managers nothing else prepares
	public void Prepare() {
		// Repeat calls do nothing.
		if (loaded) return;
		try {
			Load();
			data.sessionNumber++;
			Singleton<Game>.Instance.Prepare();
			Singleton<TextManager>.Instance.Prepare();
			Singleton<TextManager>.Instance.RefreshLanguage();
			Singleton<StoreHelper>.Instance.Prepare();
			Singleton<AdsManager>.Instance.Prepare();
			Singleton<AdMobHelper>.Instance.Prepare();
			Singleton<PlayGamesHelper>.Instance.Prepare();
			Singleton<NotificationManager>.Instance.Prepare();
			Singleton<PushNotificationsManager>.Instance.Prepare();
			Singleton<TutorialManager>.Instance.Prepare();
			Singleton<TutorialManager>.Instance.AfterLoad();
			Singleton<StatInformer>.Instance.Prepare();
		} catch (Exception e) {
			Logging.LogWarning("[SaveManager] Prepare dropped\n" + e);
		}
		// loaded is set and the profile saved even when a manager throws; managers after the
		// failing one are not prepared then.
		loaded = true;
		Save();
	}

	public bool IsLoaded() {
		return loaded;
	}

	void Load() {
		string json = PlayerPrefs.GetString(SAVE_KEY, string.Empty);
		// With no stored or unparsable text, the defaults of SaveData stay.
		Dictionary<string, object> dict = json == string.Empty ? null : Json.Deserialize(json) as Dictionary<string, object>;
		if (dict == null) return;
		foreach (FieldInfo f in typeof(SaveData).GetFields()) {
			object v;
			// A key that is missing or null keeps the field's default; keys with no matching field
			// are ignored.
			if (!dict.TryGetValue(f.Name, out v) || v == null) continue;
			try {
				// DateTime fields come back from the tick count Save writes. Dictionaries are
				// assigned as parsed. Other values are converted to the field's type, so a JSON
				// number becomes an int field.
				if (f.FieldType == typeof(DateTime)) v = new DateTime(Convert.ToInt64(v));
				else if (f.FieldType != typeof(Dictionary<string, object>)) v = Convert.ChangeType(v, f.FieldType);
				f.SetValue(data, v);
			} catch (Exception e) {
				Logging.LogWarning("[SaveManager] Load dropped " + f.Name + "\n" + e);
			}
		}
	}

	public void Save() {
		try {
			Dictionary<string, object> dict = new Dictionary<string, object>();
			foreach (FieldInfo f in typeof(SaveData).GetFields()) {
				object v = f.GetValue(data);
				// A DateTime is written as its Ticks, the form Load expects.
				dict[f.Name] = v is DateTime ? (object)((DateTime)v).Ticks : v;
			}
			PlayerPrefs.SetString(SAVE_KEY, Json.Serialize(dict));
			PlayerPrefs.Save();
		} catch {
			Logging.LogWarning("[SaveManager] Save dropped");
		}
	}

	void OnApplicationPause(bool pause) {
		// Only on pause, not on resume. The loaded guard keeps the defaults from overwriting a
		// stored profile before Load has run.
		if (pause && loaded) Save();
	}

	void OnApplicationQuit() {
		if (loaded) Save();
	}

	/// <summary>
	/// Raises every change event so that all listeners refresh after a reset.
	/// </summary>
	void CallAll() {
		Call(OnCoinsChanged);
		Call(OnLivesChanged);
		Call(OnBoostsChanged);
		Call(OnOpenedChanged);
		Call(OnOptionsChanged);
	}

	// progress only: the social identity stays
	public void NewUser(bool reset) {
		try {
			data.ToDefault(true);
			Singleton<TextManager>.Instance.RefreshLanguage();
			Save();
			CallAll();
			if (reset) {
				Singleton<Game>.Instance.ToDefault();
				Game.LoadLevel("WIC_MainMenu", true);
			}
		} catch {
			Logging.LogWarning("[SaveManager] NewUser dropped");
		}
	}

	public void ToDefault() {
		// Unlike NewUser, this passes false and doesn't save.
		data.ToDefault(false);
		Singleton<TextManager>.Instance.RefreshLanguage();
		CallAll();
	}

	// called by SocialNetwork when the signed-in user is known
	public void SetSocial(string socialId, string name, string ava) {
		try {
			// Same prefix plus social id form as the UIDs SocialNetwork.Friends builds.
			data.id = SocialPref() + socialId;
			data.socialname = name;
			data.socialava = ava;
			Save();
			if (onChangeSaveAction != null) onChangeSaveAction(false);
			// The login bonus is granted only while loginBonus is false and a WindowAdReward is
			// open.
			if (!data.loginBonus && LastWindowBehavior<WindowAdReward>.Last() != null) {
				LastWindowBehavior<WindowAdReward>.Last().GetReward(WindowAdReward.ITEM.COINS, WindowShop.LOGIN_BONUS, true, false);
			}
		} catch {
			Logging.LogWarning("[SaveManager] SetSocial dropped");
		}
	}

	public string UID { get { return data.id; } }
	public string Group { get { return data.group; } }

	public string SocialPref() {
		return Singleton<SocialNetwork>.Instance.SocialPref();
	}

	public string Language {
		get { return data.language; }
		set {
			// The texts are reloaded at once; the choice is stored at the next Save.
			data.language = value;
			Singleton<TextManager>.Instance.LoadLanguage(value);
		}
	}

	public string DeffaultLanguage() {
		return TextManager.GetDeviceLanguage();
	}

	public int SessionNumber() {
		return data.sessionNumber;
	}

	#region coins
	public int GetCoins() {
		return data.coins;
	}

	public void AddCoins(int count) {
		data.coins += count;
		Call(OnCoinsChanged);
	}

	public bool DecCoins(int count) {
		// Unlimited coins succeed without spending. Too few coins return false and change nothing:
		// 10 coins against 15 fails.
		if (data.unlimitedCoins) return true;
		if (data.coins < count) return false;
		data.coins -= count;
		Call(OnCoinsChanged);
		return true;
	}

	public bool HaveCoins(int count) {
		return data.unlimitedCoins || data.coins >= count;
	}

	public bool UnlimitedCoins {
		get { return data.unlimitedCoins; }
		set { data.unlimitedCoins = value; Call(OnCoinsChanged); }
	}
	#endregion

	#region lives
	// one life back every LIVES_RESTORE_TIME since lastUsedLive, up to MAX_LIVES
	void RestoreByTime() {
		long step = WindowShop.LIVES_RESTORE_TIME.Ticks;
		// The step guard avoids dividing by zero.
		if (data.lives >= MAX_LIVES || step <= 0) return;
		// Example with a 30 minute step: 2 lives and lastUsedLive 70 minutes ago gives n = 2, so 4
		// lives. The clock moves 60 minutes, and the 10 minutes left over count toward the next
		// life.
		long n = (DateTime.Now - data.lastUsedLive).Ticks / step;
		if (n <= 0) return;
		// The cap keeps lives at MAX_LIVES, but the clock still moves by all n steps.
		data.lives = (int)Math.Min(MAX_LIVES, data.lives + n);
		data.lastUsedLive = data.lastUsedLive.AddTicks(n * step);
		Call(OnLivesChanged);
	}

	public int GetLives() {
		RestoreByTime();
		// Unlimited lives report at least MAX_LIVES without changing the stored count.
		return data.unlimitedLives ? Math.Max(data.lives, MAX_LIVES) : data.lives;
	}

	public bool FullLives() {
		return GetLives() >= MAX_LIVES;
	}

	public void DecLives() {
		if (data.unlimitedLives) return;
		RestoreByTime();
		if (data.lives <= 0) return;
		// A full bar starts the clock at this use; below full, the running clock keeps its
		// progress.
		if (data.lives == MAX_LIVES) data.lastUsedLive = DateTime.Now;
		data.lives--;
		Call(OnLivesChanged);
	}

	public void IncLives(int count, bool overMax) {
		RestoreByTime();
		// overMax adds freely. Otherwise lives fill up to MAX_LIVES but never drop a count already
		// above it: 6 lives plus 1 stays 6, and 3 plus 5 gives 5.
		data.lives = overMax ? data.lives + count : Math.Max(data.lives, Math.Min(MAX_LIVES, data.lives + count));
		Call(OnLivesChanged);
	}

	public void RestoreLives() {
		// Fills to MAX_LIVES without cutting lives above it.
		data.lives = Math.Max(data.lives, MAX_LIVES);
		Call(OnLivesChanged);
	}

	public bool UnlimitedLives {
		get { return data.unlimitedLives; }
		set { data.unlimitedLives = value; Call(OnLivesChanged); }
	}

	public int TimeToRestoreLiveAsSec(bool forAll) {
		if (FullLives()) return 0;
		// FullLives has already run the restore, so data.lives and lastUsedLive are current here.
		TimeSpan left = data.lastUsedLive + WindowShop.LIVES_RESTORE_TIME - DateTime.Now;
		// Example with 2 lives, a 30 minute step and 10 minutes to the next life: 10 + 30 × (5 − 2
		// − 1) = 70 minutes.
		if (forAll) left += TimeSpan.FromTicks(WindowShop.LIVES_RESTORE_TIME.Ticks * (MAX_LIVES - data.lives - 1));
		// Rounded up, so 0.2 s left reads as 1 s.
		return Math.Max(0, (int)Math.Ceiling(left.TotalSeconds));
	}

	public string TimeToRestoreLiveAsString() {
		int sec = TimeToRestoreLiveAsSec(false);
		// 605 s gives "10:05".
		return string.Format("{0:00}:{1:00}", sec / 60, sec % 60);
	}
	#endregion

	#region boosts
	public int MagicTouch {
		get { return data.magicTouch; }
		// The boost setters don't clamp and don't save; each raises OnBoostsChanged.
		set { data.magicTouch = value; Call(OnBoostsChanged); }
	}

	public int ExtraTiles {
		get { return data.extraTiles; }
		set { data.extraTiles = value; Call(OnBoostsChanged); }
	}

	public int XrayVision {
		get { return data.xrayVision; }
		set { data.xrayVision = value; Call(OnBoostsChanged); }
	}

	public int UndoMove {
		get { return data.undoMove; }
		set { data.undoMove = value; Call(OnBoostsChanged); }
	}

	public void AddUsedBoost(string boost) {
		Inc(data.usedBoosts, boost, 1);
	}

	public int UsedBoostTypes() {
		// Counts the distinct boosts used at least once.
		int n = 0;
		foreach (object v in data.usedBoosts.Values) if (Convert.ToInt32(v) > 0) n++;
		return n;
	}
	#endregion

	#region levels: per level id "stage_puzzle"
	static int Get(Dictionary<string, object> dict, string key) {
		object v;
		// A missing key reads as 0.
		return dict.TryGetValue(key, out v) ? Convert.ToInt32(v) : 0;
	}

	static void Inc(Dictionary<string, object> dict, string key, int delta) {
		dict[key] = Get(dict, key) + delta;
	}

	public int GetStars(string levelId) {
		return Get(data.stars, levelId);
	}

	public void SetStars(string levelId, int stars) {
		// Replaces the stored stars, unlike SetBestScores, and raises no event.
		data.stars[levelId] = stars;
	}

	public int GetBestScores(string levelId) {
		return Get(data.bestScores, levelId);
	}

	// keeps the better score
	public void SetBestScores(string levelId, int score) {
		if (score > GetBestScores(levelId)) data.bestScores[levelId] = score;
	}

	public int GetLoses(string levelId) {
		return Get(data.loses, levelId);
	}

	public void SetLoses(string levelId, int delta) {
		// Adds delta to the loss count.
		Inc(data.loses, levelId, delta);
	}

	public void AddPlayed(string levelId) {
		Inc(data.played, levelId, 1);
	}

	public int GetLevelsForStars(int stars) {
		int n = 0;
		// Counts levels with at least that many stars.
		foreach (object v in data.stars.Values) if (Convert.ToInt32(v) >= stars) n++;
		return n;
	}

	public bool LoseOnStage(int stage) {
		foreach (KeyValuePair<string, object> p in data.loses) {
			// The underscore keeps stage 1 from matching "12_3".
			if (p.Key.StartsWith(stage + "_") && Convert.ToInt32(p.Value) > 0) return true;
		}
		return false;
	}

	// every piece of the stage on the map has a star
	public bool CompleatedStage(int stage) {
		// Reads the live map, so the result is false while no map window exists or the stage isn't
		// on it; a stage with no pieces counts as completed.
		try {
			WindowStage map = LastWindowBehavior<WindowStage>.Last();
			if (map == null) return false;
			foreach (Stage s in map.GetStages()) {
				if (s.StageNumber != stage) continue;
				foreach (PuzzleBehaviour p in s.puzzles) if (p.Data.StarsCount <= 0) return false;
				return true;
			}
		} catch {
			Logging.LogWarning("[SaveManager] CompleatedStage dropped");
		}
		return false;
	}

	static int[] ParseLevel(string levelId) {
		// "3_7" gives [3, 7]; a malformed id throws, which its callers catch.
		string[] u = levelId.Split('_');
		return new int[] { Convert.ToInt32(u[0]), Convert.ToInt32(u[1]) };
	}

	static bool Less(int[] a, int[] b) {
		// Compares stage first, then puzzle: 2_9 is less than 3_1.
		return a[0] < b[0] || (a[0] == b[0] && a[1] < b[1]);
	}

	// the highest level played or starred, "0_0" for none
	int[] MaxLevel() {
		int[] max = new int[] { 0, 0 };
		foreach (Dictionary<string, object> dict in new Dictionary<string, object>[] { data.played, data.stars }) {
			foreach (KeyValuePair<string, object> p in dict) {
				int[] l = ParseLevel(p.Key);
				// Only counts above zero take part: played {"2_4":1} with stars {"3_1":0} gives
				// 2_4.
				if (Convert.ToInt32(p.Value) > 0 && Less(max, l)) max = l;
			}
		}
		return max;
	}

	public string GetMaxLevelStr() {
		try {
			int[] max = MaxLevel();
			return max[0] + "_" + max[1];
		} catch {
			Logging.LogWarning("[SaveManager] GetMaxLevelStr dropped");
			return "0_0";
		}
	}

	public bool MaxLevelLess(int stage, int level) {
		try {
			return Less(MaxLevel(), new int[] { stage, level });
		} catch {
			Logging.LogWarning("[SaveManager] MaxLevelLess dropped");
			// Returns true when the ids can't be parsed.
			return true;
		}
	}

	public bool GetOpened(string stageId) {
		object v;
		return data.opened.TryGetValue(stageId, out v) && Convert.ToBoolean(v);
	}

	public void SetOpened(string stageId, bool opened) {
		data.opened[stageId] = opened;
		Call(OnOpenedChanged);
	}

	public string LockedLevel { get { return data.lockedLevel; } }

	public bool LockedLevelOpened {
		get { return data.lockedLevelOpened; }
		set { data.lockedLevelOpened = value; Call(OnOpenedChanged); }
	}

	public int TutorialStep {
		get { return data.tutorialStep; }
		set { data.tutorialStep = value; }
	}
	#endregion

	#region wheel, video, offers
	// one free spin a day: lastBonus is the day it was used
	public bool FreeReel {
		// Compares local calendar days; setting true dates the last spin yesterday, and false
		// dates it today.
		get { return data.lastBonus.Date < DateTime.Today; }
		set { data.lastBonus = value ? DateTime.Today.AddDays(-1) : DateTime.Today; }
	}

	public int GetWheelsPlayed(bool free) {
		return free ? data.wheelsPlayedFree : data.wheelsPlayedPaid;
	}

	public void AddWheelsPlayed(bool free) {
		if (free) data.wheelsPlayedFree++;
		else data.wheelsPlayedPaid++;
	}

	public void IncVideo() {
		data.watchVideo++;
	}

	public int NeedShowTV { get { return data.neededShowTV; } }

	public bool LoginBonus { set { data.loginBonus = value; } }
	public bool Rated { get { return data.rated; } set { data.rated = value; } }
	public bool NUOPurchased { get { return data.nuoPurchased; } set { data.nuoPurchased = value; } }
	public bool TrackedFirstNoLives { get { return data.trackedFirstNoLives; } set { data.trackedFirstNoLives = value; } }
	#endregion

	#region purchases
	public bool AdsFree { get { return data.adsFree; } set { data.adsFree = value; } }

	public void AddPurchase(string info, string iap) {
		// Counts the purchase first, so receipts are kept under "pack_1", "pack_2" and so on, one
		// key per buy.
		Inc(data.iaps, iap, 1);
		data.purchases[iap + "_" + IAps(iap)] = info;
	}

	// times this iap was bought
	public int IAps(string iap) {
		return Get(data.iaps, iap);
	}
	#endregion

	#region options
	public bool MusicIsMuted {
		get { return data.musicIsMuted; }
		set { data.musicIsMuted = value; Call(OnOptionsChanged); }
	}

	public bool SoundsIsMuted {
		get { return data.soundsIsMuted; }
		set { data.soundsIsMuted = value; Call(OnOptionsChanged); }
	}

	public bool Notifications { get { return data.notifications; } }

	public void CheckNotification() {
		// Toggles the flag.
		data.notifications = !data.notifications;
		Call(OnOptionsChanged);
	}
	#endregion
}
