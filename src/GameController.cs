/*
 * Static event hub: each public static method raises the event of the same name, so a caller
 * announces a state change and every subscriber reacts without knowing the others. Subscribers
 * attach to these static events, for example GameData in its constructor and GoogleAds in Awake.
 * GameHome, GameStart and GameResume also set Time.timeScale to 1, GameExit sets it to 0, and the
 * other methods only raise their event. On Start the component turns on Android immersive mode and
 * enters the home state.
 */
using UnityEngine;
using HedgehogTeam.EasyTouch;

public class GameController : MonoBehaviour {

	/// <summary>
	/// Delegate signatures for the events below; a handler must match one exactly to subscribe.
	/// </summary>
	public delegate void GameState();
	public delegate void LevelAction(GameObject go);
	public delegate void ScoreDataAction(int score);
	public delegate void PowerupDataAction(int p1, int p2, int p3);
	public delegate void PowerupAction();
	public delegate void BallLevelAction(BallLevelData levelData);
	public delegate void BonusAction();
	public delegate void TouchAction(Gesture gesture);
	public delegate void SoundAction(bool isOn);
	public delegate void IAPAction(string itemId, bool purchased);

	/// <summary>
	/// Static events outlive the scene, so a subscriber on a destroyed object has to unsubscribe
	/// itself, as GoogleAds does in OnDestroy.
	/// </summary>
	public static event GameState OnGameHome;
	public static event GameState OnGameStart;
	public static event GameState OnGameOver;
	public static event GameState OnGameContinue;
	public static event GameState OnGameContinueCoin;
	public static event GameState OnGameContinueVideo;
	public static event GameState OnGameResult;
	public static event GameState OnGameShop;
	public static event GameState OnGameHelp;
	public static event GameState OnGameBonus;
	public static event GameState OnGameResume;
	public static event GameState OnGameExit;
	public static event LevelAction OnLevelItemUpdate;
	public static event ScoreDataAction OnBestScore;
	public static event PowerupDataAction OnPowerupScore;
	public static event BallLevelAction OnBallSpeedLevelUp;
	public static event BallLevelAction OnBallTimeLevelUp;
	public static event PowerupAction OnPowerup1;
	public static event PowerupAction OnPowerup2;
	public static event PowerupAction OnPowerup3;
	public static event BonusAction OnBonusClaim;
	public static event TouchAction OnSimpleTap;
	public static event SoundAction OnSoundChange;
	public static event IAPAction OnIAP;

	void Awake() {
	
		// Unity honors targetFrameRate only when vSyncCount is 0, so both are set together to aim
		// for 60 frames per second.
		Application.targetFrameRate = 60;
		QualitySettings.vSyncCount = 0;
	}

	// Use this for initialization
	void Start () {
	
		if(Application.platform == RuntimePlatform.Android) {
			ImmersiveMode.instance.EnableImmersiveMode();
		}
		// Raised in Start rather than Awake so that scene components have run Awake and subscribed
		// before the first home event.
		GameHome ();
	}

	public static void GameHome() {
	
		// Restores normal speed in case time was left frozen, for instance by GameExit setting it
		// to 0.
		Time.timeScale = 1f;

		// Invoking an event with no subscribers would throw NullReferenceException, hence the null
		// check repeated in every method.
		if (OnGameHome != null) {
			OnGameHome();
		}
	}

	public static void GameStart() {
	
		Time.timeScale = 1f;

		if (OnGameStart != null) {
			OnGameStart();
		}
	}

	public static void GameOver() {
	
		if (OnGameOver != null) {
			OnGameOver();
		}
	}

	public static void GameContinue() {

		if (OnGameContinue != null) {
			OnGameContinue();
		}
	}

	public static void GameContinueCoin() {
			
		if (OnGameContinueCoin != null) {
			OnGameContinueCoin();
		}
	}

	public static void GameContinueVideo() {
			
		if (OnGameContinueVideo != null) {
			OnGameContinueVideo();
		}
	}

	public static void GameResult() {
	
		if (OnGameResult != null) {
			OnGameResult();
		}
	}

	public static void GameShop() {
	
		if (OnGameShop != null) {
			OnGameShop();
		}
	}

	public static void GameHelp() {
	
		if (OnGameHelp != null) {
			OnGameHelp();
		}
	}

	public static void GameBonus() {
	
		if (OnGameBonus != null) {
			OnGameBonus();
		}
	}

	public static void GameResume() {
	
		Time.timeScale = 1f;

		if (OnGameResume != null) {
			OnGameResume();
		}
	}

	public static void GameExit() {
	
		// Freezes time-scaled updates; GameHome, GameStart and GameResume are the methods here
		// that set it back to 1.
		Time.timeScale = 0f;

		if (OnGameExit != null) {
			OnGameExit();
		}
	}

	public static void LevelItemUpdate(GameObject go) {
	
		if (OnLevelItemUpdate != null) {
			OnLevelItemUpdate(go);
		}
	}

	/// <summary>
	/// GameData takes this as the current score and saves it as best when it is higher.
	/// </summary>
	public static void BestScore(int score) {
	
		if (OnBestScore != null) {
			OnBestScore(score);
		}
	}

	/// <summary>
	/// Counts may be negative; GameData adds them to its stock, caps and saves them.
	/// </summary>
	public static void PowerupScore(int p1, int p2, int p3) {
	
		if (OnPowerupScore != null) {
			OnPowerupScore(p1, p2, p3);
		}
	}

	public static void Powerup1() {
	
		if (OnPowerup1 != null) {
			OnPowerup1();
		}
	} 

	public static void Powerup2() {
	
		if (OnPowerup2 != null) {
			OnPowerup2();
		}
	} 

	public static void Powerup3() {
	
		if (OnPowerup3 != null) {
			OnPowerup3();
		}
	} 

	/// <summary>
	/// GameData sets its speed level to levelData.level and subtracts that entry's three powerup
	/// costs.
	/// </summary>
	public static void BallSpeedLevelUp(BallLevelData levelData) {
	
		if (OnBallSpeedLevelUp != null) {
			OnBallSpeedLevelUp(levelData);
		}
	}

	public static void BallTimeLevelUp(BallLevelData levelData) {
	
		if (OnBallTimeLevelUp != null) {
			OnBallTimeLevelUp(levelData);
		}
	}

	public static void BonusClaim() {
	
		if (OnBonusClaim != null) {
			OnBonusClaim();
		}
	}

	/// <summary>
	/// Forwards a tap gesture from the touch library to any listeners.
	/// </summary>
	public static void SimpleTap(Gesture gesture) {
		
		if (OnSimpleTap != null) {
			OnSimpleTap(gesture);
		}
	}

	public static void SoundChange(bool isOn) {
	
		if (OnSoundChange != null) {
			OnSoundChange(isOn);
		}
	}

	/// <summary>
	/// GameData stores the purchase under itemId as 1 when purchased and 0 otherwise.
	/// </summary>
	public static void IAP(string itemId, bool purchased) {
	
		if (OnIAP != null) {
			OnIAP(itemId, purchased);
		}
	}
}
