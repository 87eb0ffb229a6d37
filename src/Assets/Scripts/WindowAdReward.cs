/*
 * Shows a reward gift window: a reward is passed in or drawn at random, written into the texts and
 * icon, and granted to SaveManager only after an open press and a collect press. The state field
 * moves from IDLE to OPEN on the first press, to COLLECT when AfterOpen is signaled, and to END on
 * the collect press. Random rewards come from WindowShop's ad list through weighted draws. A
 * static counter queues rewards that are shown whenever auto-show is allowed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;

public class WindowAdReward : LastWindowBehavior<WindowAdReward>
{
	/// <summary>
	/// Count 0 marks "no preset reward", which makes GetRandomReward draw a random one.
	/// </summary>
	private static AdReward emptyReward = new AdReward(ITEM.COINS, 0, 0);
	/// <summary>
	/// Rewards queued for display; AddWaitedRewards keeps it at zero or more.
	/// </summary>
	private static int waitedRewards = 0;

	public TextSetter body1;
	public TextSetter body2;
	public TextSetter body3;
	public SpriteRenderer icon;
	public Sprite[] sprites;
	public Animator gift;

	public TextSetter btnText;
	public GameObject btn;

	public enum ITEM {
		COINS = 0,
		LIFE,
		MAGIC,
		EXTRA,
		XRAY,
		UNDO
	}

	private enum STATE {
		IDLE = 0,
		OPEN,
		COLLECT,
		END
	}

	public struct AdReward
	{
		public ITEM item;
		public int count;
		public int possibility;
		public AdReward(ITEM _item, int _count, int _possibility)
		{
			item = _item;
			count = _count;
			possibility = _possibility;
		}
	}

	private STATE state;

	public bool autoOpen;
	private ITEM item;
	private int count;
	private bool login;
	private bool opened;

	private AdReward nextReward = emptyReward;

	public static string GetName(ITEM item) {
		switch (item) {
		case ITEM.LIFE:
			return Singleton<TextManager>.Instance.GetText("name_life", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, true);
		case ITEM.COINS:
			return Singleton<TextManager>.Instance.GetText("name_coins", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, true);
		case ITEM.MAGIC:
			return Singleton<TextManager>.Instance.GetText("name_magic", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, true);
		case ITEM.EXTRA:
			return Singleton<TextManager>.Instance.GetText("name_extra", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, true);
		case ITEM.XRAY:
			return Singleton<TextManager>.Instance.GetText("name_xray", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, true);
		case ITEM.UNDO:
			return Singleton<TextManager>.Instance.GetText("name_undo", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, true);
		}
		return string.Empty;
	}

	public static ITEM RewardById(string item) {
		switch (item) {
		case "coins":
			return ITEM.COINS;
		case "life":
			return ITEM.LIFE;
		case "magic":
			return ITEM.MAGIC;
		case "extra":
			return ITEM.EXTRA;
		case "xray":
			return ITEM.XRAY;
		case "undo":
			return ITEM.UNDO;
		}
		return ITEM.COINS;
	}

	[Signal]
	public override void showWindow() {
		base.showWindow();
		// A reward given as already opened skips the gift and goes straight to collect with the
		// forced animation.
		if (opened) {
			StateCollect(true);
		} else
		if (autoOpen) {
			StateAutoOpen();
		} else {
			StateOpen();
		}
	}

	[Signal]
	private void AfterOpen()
	{
		if (state == STATE.OPEN) {
			StateCollect(false);
		}
	}

	private void StateCollect(bool force) {
		gift.SetBool("force", force);
		state = STATE.COLLECT;
		btn.SetActive(true);
		btnText.SetPrefix("collect_", string.Empty, string.Empty, string.Empty);
	}

	/// <summary>
	/// With the button hidden, the coroutine presses it after half a second, so the gift opens by
	/// itself.
	/// </summary>
	private void StateAutoOpen() {
		StateOpen();
		btn.SetActive(false);
		StartCoroutine("WaitAutoOpen");
	}

	private IEnumerator WaitAutoOpen() {
		yield return new WaitForSeconds (0.5f);
		ClickOk();
	}

	private void StateOpen() {
		gift.SetBool("collect", false);
		gift.SetBool("force", false);
		state = STATE.IDLE;
		btn.SetActive(true);
		btnText.SetPrefix("open_", string.Empty, string.Empty, string.Empty);
	}

	[Signal]
	private void ClickOk() {
		if (state == STATE.IDLE) {
			state = STATE.OPEN;
			gift.SetBool("collect", true);
			btn.SetActive(false);
		} else
		if (state == STATE.COLLECT) {
			// Setting END before granting means further presses fall through both branches, so the
			// reward is given once.
			state = STATE.END;
			GrandReward(item, count, login);
			hideWindow();
		}
	}

	public static void GrandReward(ITEM item, int count, bool login) {
		switch (item) {
		case ITEM.COINS:
			Singleton<SaveManager>.Instance.AddCoins(count);
			break;
		case ITEM.LIFE:
			Singleton<SaveManager>.Instance.IncLives(count, true);
			break;
		case ITEM.MAGIC:
			Singleton<SaveManager>.Instance.MagicTouch += count;
			break;
		case ITEM.EXTRA:
			Singleton<SaveManager>.Instance.ExtraTiles += count;
			break;
		case ITEM.XRAY:
			Singleton<SaveManager>.Instance.XrayVision += count;
			break;
		case ITEM.UNDO:
			Singleton<SaveManager>.Instance.UndoMove += count;
			break;
		}
		if (login) {
			Singleton<SaveManager>.Instance.LoginBonus = true;
		}
	}

	public static void AddWaitedRewards(int count) {
		waitedRewards += count;
		// Negative counts remove queued rewards but never go below zero: 2 queued plus -5 gives 0,
		// not -3.
		if (waitedRewards < 0) {
			waitedRewards = 0;
		}
		TryAutoShow();
	}

	public static void TryAutoShow() {
		if (waitedRewards > 0 && WindowHelpYourFriends.AutoShowAvailable()) {
			// Shows only through an existing instance; with none, the queued count stays for a
			// later try.
			if (Last()) {
				waitedRewards--;
				Last().GetRandomReward();
			}
		}
	}

	public void SetNextAdReward(AdReward reward) {
		nextReward = reward;
	}

	public void SetNextAdRewardType(ITEM type) {
		AdReward reward = RandomReward();
		// Rerolls the weighted draw until the item matches, so the preset's count follows that
		// item's entries in the list.
		while (reward.item != type) {
			reward = RandomReward();
		}
		SetNextAdReward(reward);
	}

	public AdReward RandomReward() {
		List<AdReward> rewards = WindowShop.GetAdRewards();
		int index = RandomRewardIndex(ref rewards);
		return rewards[index];
	}

	public void GetRandomReward() {
		// The preset is used once and then cleared; a preset with count 0 falls back to rerolling
		// until a draw has a nonzero count.
		AdReward reward = nextReward;
		nextReward = emptyReward;
		while (reward.count == 0) {
			reward = RandomReward();
		}
		GetReward(reward.item, reward.count, false, false);
	}

	/// <summary>
	/// Weighted pick: with possibilities 50, 30 and 20 the total is 100; a roll of 65 is not below
	/// the running sum 50 but is below 80, so index 1 is returned. When every weight is 0, no entry
	/// passes and index 0 is returned.
	/// </summary>
	public static int RandomRewardIndex(ref List<AdReward> list) {
		int max = 0;
		foreach (AdReward reward in list) {
			max += reward.possibility;
		}
		int rand = UnityEngine.Random.Range(0, max);
		int tmp = 0;
		int i = 0;
		foreach (AdReward reward in list) {
			tmp += reward.possibility;
			if (tmp > rand) {
				return i;
			}
			i++;
		}
		return 0;
	}

	public void GetReward(ITEM _item, int _count, bool _login, bool _opened) {
		item = _item;
		count = _count;
		login = _login;
		opened = _opened;
		string name = GetName(item);
		body1.SetText(count.ToString(), name, string.Empty);
		body2.SetText(count.ToString(), name, string.Empty);
		body3.SetText(count.ToString(), name, string.Empty);
		// The sprite array is indexed by the enum value, so it must follow the ITEM order from
		// COINS to UNDO.
		icon.sprite = sprites[(int)item];
		showWindow();
	}

	public override string TrackName() {
		return "Window ads reward";
	}

	/// <summary>
	/// Each entry must be a dictionary with rew, count and prob keys; unknown rew ids become coins.
	/// Any failing cast clears the list and returns false, so a partial list is never left behind.
	/// </summary>
	public static bool InitRewards(ref List<System.Object> rewardDatas, ref List<AdReward> adRewards)
	{
		adRewards.Clear();
		try {
			foreach (System.Object data in rewardDatas) {
				Dictionary<string, System.Object> rew = (Dictionary<string, System.Object>)data;
				ITEM item = RewardById(rew.GetValueS("rew"));
				int count = (int)rew.GetValueL("count");
				int prob = (int)rew.GetValueL("prob");
				AdReward reward = new AdReward(item, count, prob);
				adRewards.Add(reward);
			}
		} catch {
			adRewards.Clear();
			return false;
		}
		return true;
	}
}
