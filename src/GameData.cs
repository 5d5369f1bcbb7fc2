/*
 * Player state kept in a lazily created singleton: best and current score, stock of three
 * powerups, speed and time upgrade levels, sound setting, purchases and a timed bonus, each loaded
 * from PlayerPrefs with a default when missing. Most writes arrive through GameController events
 * the constructor subscribes to, so Instance must be touched before those events are raised or
 * they go unrecorded. Two tables built once give each upgrade level's label, factor and cost.
 * CheckNewBonus drives the bonus cycle, creating a new 8-hour bonus whenever the saved end time
 * has passed.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// One upgrade level: display label, level number, effect factor, and its cost in each of the three
/// powerups.
/// </summary>
public class BallLevelData {

	public string info;
	public int level;
	public float factor;
	public int powerup1;
	public int powerup2;
	public int powerup3;
}

public class BonusData {

	public int type;
	public int powerup1;
	public int powerup2;
	public int powerup3;
	/// <summary>
	/// End time as text written by DateTime.ToString; empty when no bonus is stored.
	/// </summary>
	public string endTime;
}

public class GameData {

	public const int BONUS_NONE = 0;
	public const int BONUS_FREE = 1;

	public const string REMOVE_AD_ID = "remove_ad_flybo";
	public const string LEADERBOARD_ID = "lb_flybo";
	public const string ANDROID_URL = "https://play.google.com/store/apps/details?id=com.example.game.flybo";
	public const string IOS_URL = "https://itunes.apple.com/app/id000000000";
	public const string ANDROID_GALVITO_URL = "https://play.google.com/store/apps/dev?id=0000000000000000000";
	public const string IOS_GALVITO_URL = "https://itunes.apple.com/developer/example-studio/id000000000";
	public const string FB_GALVITO_URL = "https://www.facebook.com/000000000000000";
	public const string TWITTER_GALVITO_URL = "https://twitter.com/examplestudio";

	private static GameData instance;
	private int bestScore;
	private int curScore;
	private int speedLevel;
	private int timeLevel;
	private int powerup1;
	private int powerup2;
	private int powerup3;
	private int soundOn;
	private int continueScore = 12;
	private int speedLevelMax = 10;
	private int timeLevelMax = 10;
	/// <summary>
	/// Keyed by level from 0 through the maximum, so each table holds 11 entries.
	/// </summary>
	private IDictionary<int, BallLevelData> speedLevelData = new Dictionary<int, BallLevelData>();
	private IDictionary<int, BallLevelData> timeLevelData = new Dictionary<int, BallLevelData>();
	BonusData bonusData = new BonusData();
	private bool bonusClaimed = true;

	public static GameData Instance {
		get {
			if(instance == null) {
				instance = new GameData();
			}
			return instance;
		}
	}

	/// <summary>
	/// Private, so the only instance is the one Instance creates and each handler below is attached
	/// once.
	/// </summary>
	private GameData () {

		GameController.OnSoundChange += OnSoundChange;
		GameController.OnBestScore += OnBestScore;
		GameController.OnPowerupScore += OnPowerupScore;
		GameController.OnBallSpeedLevelUp += OnBallSpeedLevelUp;
		GameController.OnBallTimeLevelUp += OnBallTimeLevelUp;
		GameController.OnBonusClaim += OnBonusClaim;
		GameController.OnIAP += OnIAP;

		for (int i = 0; i < speedLevelMax + 1; i++) {
			BallLevelData levelData = new BallLevelData();
			levelData.info = (i == 0) ? "Lv0: -0%" : "Lv" + i + ": -" + (i * 2) + "%";
			levelData.level = i;
			// Speed level i scales by 1 − 0.02·i and costs i·60, i·120, i·120: level 5 gives
			// factor 0.9, label "Lv5: -10%" and cost 300, 600, 600.
			levelData.factor = (1 - (0.02f * i));
			levelData.powerup1 = (i * 60);
			levelData.powerup2 = (i * 120);
			levelData.powerup3 = (i * 120);
			speedLevelData.Add(i, levelData);
		}

		for (int i = 0; i < timeLevelMax + 1; i++) {
			BallLevelData levelData = new BallLevelData();
			levelData.info = (i == 0) ? "Lv0: +0s" : "Lv" + i + ": +" + (i * 0.5f) + "s";
			levelData.level = i;
			// Time level i adds 0.5·i seconds and costs i·160, i·70, i·70: level 4 gives 2.0,
			// label "Lv4: +2s" and cost 640, 280, 280.
			levelData.factor = (i * 0.5f);
			levelData.powerup1 = (i * 160);
			levelData.powerup2 = (i * 70);
			levelData.powerup3 = (i * 70);
			timeLevelData.Add(i, levelData);
		}

		if(PlayerPrefs.HasKey("best_score")) {
			bestScore = PlayerPrefs.GetInt("best_score");
		}else{
			bestScore = 0;
		}

		if(PlayerPrefs.HasKey("speed_level")) {
			speedLevel = PlayerPrefs.GetInt("speed_level");
		}else{
			speedLevel = 0;
		}

		if(PlayerPrefs.HasKey("time_level")) {
			timeLevel = PlayerPrefs.GetInt("time_level");
		}else{
			timeLevel = 0;
		}

		if(PlayerPrefs.HasKey("powerup1")) {
			powerup1 = PlayerPrefs.GetInt("powerup1");
		}else{
			// A new player starts with 99 of each powerup.
			powerup1 = 99;
		}
		
		if(PlayerPrefs.HasKey("powerup2")) {
			powerup2 = PlayerPrefs.GetInt("powerup2");
		}else{
			powerup2 = 99;
		}

		if(PlayerPrefs.HasKey("powerup3")) {
			powerup3 = PlayerPrefs.GetInt("powerup3");
		}else{
			powerup3 = 99;
		}

		if(PlayerPrefs.HasKey("sound_on")) {
			soundOn = PlayerPrefs.GetInt("sound_on");
		}else{
			soundOn = 1;
		}

		if(PlayerPrefs.HasKey("bonus_claimed")) {
			bonusClaimed = PlayerPrefs.GetInt("bonus_claimed") == 1;
		}else{
			// Defaulting to claimed means nothing is offered until CheckNewBonus creates a real
			// bonus.
			bonusClaimed = true;
		}

		if(PlayerPrefs.HasKey("bonus_claimed_number") == false) {
			PlayerPrefs.SetInt("bonus_claimed_number", 0);
		}
	}

	/// <summary>
	/// Marks the current bonus claimed and bumps a lifetime claim counter kept only in PlayerPrefs.
	/// </summary>
	void OnBonusClaim() {

		bonusClaimed = true;
		PlayerPrefs.SetInt("bonus_claimed", 1);

		int count = PlayerPrefs.GetInt("bonus_claimed_number");
		PlayerPrefs.SetInt("bonus_claimed_number", ++count);
	}

	public bool isBonusClaimed() {
		return bonusClaimed;
	}

	public void ResetBonus() {

		CreateBonus ();
	}

	/// <summary>
	/// Starts a new unclaimed bonus and persists its type, counts and end time; ResetBonus is the
	/// same call.
	/// </summary>
	public void CreateBonus() {
	
		bonusClaimed = false;
		PlayerPrefs.SetInt("bonus_claimed", 0);

		// Local time is stored with ToString and read back with TryParse, so the stored format
		// follows the device culture.
		// Each bonus window lasts 8 hours.
		DateTime nextTime = DateTime.Now.AddHours (8);
		PlayerPrefs.SetString("bonus_end_time", nextTime.ToString());

		int type = BONUS_FREE;
		// The integer range excludes 30, so each count is 10 to 29.
		int p1 = UnityEngine.Random.Range (10, 30);
		int p2 = UnityEngine.Random.Range (10, 30);
		int p3 = UnityEngine.Random.Range (10, 30);

		PlayerPrefs.SetInt ("bonus_type", type);
		PlayerPrefs.SetInt ("bonus_powerup1", p1);
		PlayerPrefs.SetInt ("bonus_powerup2", p2);
		PlayerPrefs.SetInt ("bonus_powerup3", p3);
	}

	/// <summary>
	/// Returns the same BonusData object on every call, refilled from PlayerPrefs, so a caller
	/// holding it sees the values of the latest call.
	/// </summary>
	public BonusData GetBonusData() {
		if (PlayerPrefs.HasKey ("bonus_type")) {
			bonusData.type = PlayerPrefs.GetInt ("bonus_type");
			bonusData.powerup1 = PlayerPrefs.GetInt ("bonus_powerup1");
			bonusData.powerup2 = PlayerPrefs.GetInt ("bonus_powerup2");
			bonusData.powerup3 = PlayerPrefs.GetInt ("bonus_powerup3");
			bonusData.endTime = PlayerPrefs.GetString ("bonus_end_time");
		} else {
			bonusData.type = BONUS_NONE;
			bonusData.powerup1 = 0;
			bonusData.powerup2 = 0;
			bonusData.powerup3 = 0;
			bonusData.endTime = string.Empty;
		}

		return bonusData;
	}

	/// <summary>
	/// True only when a saved end time has passed and a fresh bonus was just created.
	/// </summary>
	public bool CheckNewBonus() {

		bool isNewBonus = false;

		if (PlayerPrefs.HasKey ("bonus_end_time") == false) {

			// First run: an empty placeholder marked claimed, ending 12 seconds later, so a real
			// bonus appears on a check after that.
			DateTime nextTime = DateTime.Now.AddSeconds (12);
			PlayerPrefs.SetString("bonus_end_time", nextTime.ToString());
			PlayerPrefs.SetInt("bonus_type", BONUS_NONE);
			PlayerPrefs.SetInt("bonus_powerup1", 0);
			PlayerPrefs.SetInt("bonus_powerup2", 0);
			PlayerPrefs.SetInt("bonus_powerup3", 0);

			bonusClaimed = true;
			PlayerPrefs.SetInt("bonus_claimed", 1);

		} else {

			if (PlayerPrefs.GetString ("bonus_end_time") != string.Empty) {
				
				string timeString = PlayerPrefs.GetString ("bonus_end_time");
				DateTime savedTime;
				if (DateTime.TryParse (timeString, out savedTime)) {
					
					// Zero or less means the end time has been reached.
					double seconds = savedTime.Subtract (DateTime.Now).TotalSeconds;
					
					// An end time 30 seconds past gives −30 and the bonus is replaced; an
					// unparsable string never triggers a new bonus.
					if (seconds <= 0) {
						ResetBonus ();
						isNewBonus = true;
					}
				}
			}
		}

		return isNewBonus;
	}

	/// <summary>
	/// True while the saved end time is still ahead; an empty or unparsable time counts as not
	/// running.
	/// </summary>
	public bool CheckBonus() {
		
		bool isRunning = false;

		if (PlayerPrefs.GetString ("bonus_end_time") != string.Empty) {
			
			string timeString = PlayerPrefs.GetString ("bonus_end_time");
			DateTime savedTime;
			if (DateTime.TryParse (timeString, out savedTime)) {
				
				double seconds = savedTime.Subtract (DateTime.Now).TotalSeconds;
				
				if (seconds > 0) {
					isRunning = true;
				}
			}
		}
		
		return isRunning;
	}

	/// <summary>
	/// Every score becomes the current score but replaces the best only when no best was saved or
	/// it is higher: with best 50, a score of 40 leaves 50, and 1200000 saves 999999.
	/// </summary>
	private void OnBestScore(int score) {

		curScore = score;

		if (PlayerPrefs.HasKey ("best_score") && score <= bestScore)
			return;

		bestScore = score;

		if(bestScore >= 999999) {
			bestScore = 999999;
		}

		PlayerPrefs.SetInt ("best_score", bestScore);
	}

	public int GetBestScore() {

		return bestScore;
	}

	public int GetCurScore() {
	
		return curScore;
	}

	public int GetContinueScore() {
	
		return continueScore;
	}

	/// <summary>
	/// Reached through OnBallSpeedLevelUp; the in-memory level is capped at speedLevelMax.
	/// </summary>
	private void SetSpeedLevel(int level) {

		speedLevel = level;

		if(speedLevel > speedLevelMax) {
			speedLevel = speedLevelMax;
		}
	
		PlayerPrefs.SetInt ("speed_level", level);
	}

	public int GetSpeedLevel() {
		
		return speedLevel;
	}

	private void SetTimeLevel(int level) {
		
		timeLevel = level;

		if(timeLevel > timeLevelMax) {
			timeLevel = timeLevelMax;
		}

		PlayerPrefs.SetInt ("time_level", level);
	}

	public int GetTimeLevel() {
		
		return timeLevel;
	}

	/// <summary>
	/// Level-up handlers pass negated costs, so this both grants and spends; each stock is capped
	/// at 9999 and then saved.
	/// </summary>
	private void OnPowerupScore(int p1, int p2, int p3) {

		powerup1 += p1;
		powerup2 += p2;
		powerup3 += p3;

		if(powerup1 >= 9999) {
			powerup1 = 9999;
		}

		if(powerup2 >= 9999) {
			powerup2 = 9999;
		}

		if(powerup3 >= 9999) {
			powerup3 = 9999;
		}

		PlayerPrefs.SetInt ("powerup1", powerup1);
		PlayerPrefs.SetInt ("powerup2", powerup2);
		PlayerPrefs.SetInt ("powerup3", powerup3);
	}

	public int GetPowerup1() {
	
		return powerup1;
	}

	public int GetPowerup2() {
	
		return powerup2;
	}

	public int GetPowerup3() {
	
		return powerup3;
	}

	/// <summary>
	/// TryGetValue leaves levelData null for a level outside the table, so such levels return null.
	/// </summary>
	public BallLevelData GetSpeedLevelData(int level) {
	
		BallLevelData levelData;
		speedLevelData.TryGetValue (level, out levelData);

		if(levelData == null) {
			return null;
		}

		return levelData;
	}

	public BallLevelData GetCurrentSpeedLevelData() {
	
		return GetSpeedLevelData (speedLevel);
	}

	/// <summary>
	/// Null when the current level is already the maximum.
	/// </summary>
	public BallLevelData GetNextSpeedLevelData() {
	
		int next = speedLevel + 1;
		if(next > speedLevelMax) {
			return null;
		}

		return GetSpeedLevelData (next);
	}

	public BallLevelData GetTimeLevelData(int level) {
		
		BallLevelData levelData;
		timeLevelData.TryGetValue (level, out levelData);

		if(levelData == null) {
			return null;
		}

		return levelData;
	}

	public BallLevelData GetCurrentTimeLevelData() {
		
		return GetTimeLevelData (timeLevel);
	}

	public BallLevelData GetNextTimeLevelData() {
		
		int next = timeLevel + 1;
		if(next > timeLevelMax) {
			return null;
		}
		
		return GetTimeLevelData (next);
	}

	/// <summary>
	/// Sets the level from the entry and subtracts its three costs in one step.
	/// </summary>
	private void OnBallSpeedLevelUp(BallLevelData levelData) {

		SetSpeedLevel(levelData.level);
		OnPowerupScore(-levelData.powerup1, -levelData.powerup2, -levelData.powerup3);
	}

	private void OnBallTimeLevelUp(BallLevelData levelData) {
		
		SetTimeLevel(levelData.level);
		OnPowerupScore(-levelData.powerup1, -levelData.powerup2, -levelData.powerup3);
	}

	private void OnSoundChange(bool isOn) {
	
		soundOn = (isOn) ? 1 : 0;
		PlayerPrefs.SetInt("sound_on", soundOn);
	}

	public bool GetSoundOn() {

		return soundOn == 1;
	}

	/// <summary>
	/// itemId doubles as the PlayerPrefs key, so a product id must not match another key used here.
	/// </summary>
	private void OnIAP(string itemId, bool purchased) {
	
		if(purchased) {
			PlayerPrefs.SetInt(itemId, 1);
		}else {
			PlayerPrefs.SetInt(itemId, 0);
		}
	}

	/// <summary>
	/// False when nothing was ever stored for itemId.
	/// </summary>
	public bool GetIAP(string itemId) {

		bool value = false;
		if(PlayerPrefs.HasKey(itemId)) {
			value = PlayerPrefs.GetInt(itemId) == 1 ? true : false;
		}

		return value;
	}
}
