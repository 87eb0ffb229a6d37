/*
 * Holds one player's saved progress and settings as public fields: identity, currencies and
 * booster counts, audio and notification switches, purchase flags, lives and bonus timing, and
 * per-level dictionaries. The constructor and ToDefault put every field except nuoPurchased into
 * its starting state.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SaveData : System.Object {
	public string id;
	public string socialname;
	public string socialava;
	public string group;
	public string lockedLevel;
	public bool lockedLevelOpened;
	public string language;
	public int coins;
	public int magicTouch;
	public int extraTiles;
	public int xrayVision;
	public int undoMove;
	public bool musicIsMuted;
	public bool soundsIsMuted;
	public bool notifications;
	public bool nuoPurchased;
	public bool unlimitedCoins;
	public bool unlimitedLives;
	public bool adsFree;
	public bool rated;
	public DateTime lastUsedLive;
	public int lives;
	public int watchVideo;
	public int neededShowTV;
	public DateTime lastBonus;
	public bool loginBonus;

	public int sessionNumber; // for rate
	public bool trackedFirstNoLives; // for statistics

	public Dictionary<string, object> stars;
	public Dictionary<string, object> loses;
	public Dictionary<string, object> bestScores;
	public Dictionary<string, object> opened;
	public Dictionary<string, object> purchases;
	public Dictionary<string, object> iaps;
	public Dictionary<string, object> played;

	public Dictionary<string, object> usedBoosts; // we need to count times boost is used with setted level
	public int tutorialStep; // count of steps that was completed at tutorial

	public int wheelsPlayedFree;
	public int wheelsPlayedPaid;

	public SaveData() {
		ToDefault(false);
	}
	
	/// <summary>
	/// When light is set, id, socialname and socialava keep their values and everything else is
	/// reset. The dictionaries are replaced with new instances rather than cleared, so earlier
	/// references still hold the old contents.
	/// </summary>
	public void ToDefault(bool light) {
		coins = 0;
		group = lockedLevel = language = string.Empty;
		lockedLevelOpened = false;
		loginBonus = false;
		rated = false;
		magicTouch = extraTiles = xrayVision = undoMove = 0;
		unlimitedCoins = unlimitedLives = false;
		adsFree = false;

		musicIsMuted = soundsIsMuted = false;
		// Notifications start on, unlike the other switches.
		notifications = true;

		#region Ice cubes data
		// A fresh save starts with full lives, counted from the moment of reset.
		lastUsedLive = DateTime.Now;
		lives = SaveManager.MAX_LIVES;
		#endregion

		watchVideo = 0;
		neededShowTV = 0;
		// Midnight at the start of the previous day, so the last bonus already lies before today.
		lastBonus = DateTime.Today.AddDays(-1);
		stars = new Dictionary<string, object>();
		loses = new Dictionary<string, object>();
		bestScores = new Dictionary<string, object>();
		opened = new Dictionary<string, object>();
		purchases = new Dictionary<string, object>();
		iaps = new Dictionary<string, object>();
		played = new Dictionary<string, object>();
		usedBoosts = new Dictionary<string, object>();

		tutorialStep = 0;

		sessionNumber = 0;

		wheelsPlayedFree = wheelsPlayedPaid = 0;

		trackedFirstNoLives = false;

		if (!light) {
			id = socialname = socialava = string.Empty;
		}
	}
}
