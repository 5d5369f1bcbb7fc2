/*
 * Upgrade shop listing the three powerup counts and, for both speed and time, the current level,
 * the next level and its powerup costs. OnGameShop reactivates the panel, redraws it and slides it
 * in from x -900; Close slides it out to x 900, asks GameController to go home, and OnTransOutEnd
 * then hides it. An upgrade tap plays a sound if enabled, passes the next level's data to
 * GameController and redraws, so the counts and button states show the result. Buttons respond
 * only between the end of the slide-in and the start of the slide-out.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopPanel : MonoBehaviour
{
	public Text powerup1Text;
	public Text powerup2Text;
	public Text powerup3Text;
	public Text speedText;
	public Text speedLevelText;
	public Text speedNextLevelText;
	public Text speedNextLevelPowerup1Text;
	public Text speedNextLevelPowerup2Text;
	public Text speedNextLevelPowerup3Text;
	public Button speedNextLevelButton;
	public Text timeText;
	public Text timeLevelText;
	public Text timeNextLevelText;
	public Text timeNextLevelPowerup1Text;
	public Text timeNextLevelPowerup2Text;
	public Text timeNextLevelPowerup3Text;
	public Button timeNextLevelButton;
	public Button closeButton;
	/// <summary>
	/// May be null when the object has no AudioSource; the upgrade methods check before playing.
	/// </summary>
	private AudioSource sound;
	private bool isTransition;

	void Awake ()
	{
		sound = GetComponent<AudioSource>();
		closeButton.onClick.AddListener(() => { Close(); });
		speedNextLevelButton.onClick.AddListener(() => { SpeedLevelUpgrade(); });
		timeNextLevelButton.onClick.AddListener(() => { TimeLevelUpgrade(); });
		GameController.OnGameHome += OnGameHome;
		GameController.OnGameShop += OnGameShop;
	}

	void OnDestroy()
	{
		closeButton.onClick.RemoveAllListeners();
		speedNextLevelButton.onClick.RemoveAllListeners();
		timeNextLevelButton.onClick.RemoveAllListeners();
		GameController.OnGameHome -= OnGameHome;
		GameController.OnGameShop -= OnGameShop;
	}

	void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			if(!isTransition)
			{
				Close();
			}
		}
	}

	/// <summary>
	/// Counts are read once and used for both upgrade checks below.
	/// </summary>
	void UpdateShop()
	{
		int powerup1 = GameData.Instance.GetPowerup1();
		int powerup2 = GameData.Instance.GetPowerup2();
		int powerup3 = GameData.Instance.GetPowerup3();

		powerup1Text.text = powerup1.ToString();
		powerup2Text.text = powerup2.ToString();
		powerup3Text.text = powerup3.ToString();

		speedText.text = Localization.Instance.GetText("speed");
		BallLevelData currentSpeedLevelData = GameData.Instance.GetCurrentSpeedLevelData();
		BallLevelData nextSpeedLevelData = GameData.Instance.GetNextSpeedLevelData();
		// No next level means the maximum is reached: both labels show the current level, the
		// costs show zero and the button is disabled.
		if(nextSpeedLevelData == null)
		{
			speedLevelText.text = currentSpeedLevelData.info;
			speedNextLevelText.text = currentSpeedLevelData.info;
			speedNextLevelPowerup1Text.text = "0";
			speedNextLevelPowerup2Text.text = "0";
			speedNextLevelPowerup3Text.text = "0";
			speedNextLevelButton.interactable = false;
		}
		else
		{
			speedLevelText.text = currentSpeedLevelData.info;
			speedNextLevelText.text = nextSpeedLevelData.info;
			speedNextLevelPowerup1Text.text = nextSpeedLevelData.powerup1.ToString();
			speedNextLevelPowerup2Text.text = nextSpeedLevelData.powerup2.ToString();
			speedNextLevelPowerup3Text.text = nextSpeedLevelData.powerup3.ToString();
			// Affordable only if every owned count meets its cost, e.g. counts 5, 2, 0 against
			// costs 3, 2, 1 fail on the third.
			bool enabled = true;
			if(powerup1 < nextSpeedLevelData.powerup1)
			{
				enabled = false;
			}
			if(powerup2 < nextSpeedLevelData.powerup2)
			{
				enabled = false;
			}
			if(powerup3 < nextSpeedLevelData.powerup3)
			{
				enabled = false;
			}
			// interactable shows affordability; transitions toggle enabled instead, so the two
			// states don't overwrite each other.
			speedNextLevelButton.interactable = enabled;
		}

		timeText.text = Localization.Instance.GetText("time");
		BallLevelData currentTimeLevelData = GameData.Instance.GetCurrentTimeLevelData();
		BallLevelData nextTimeLevelData = GameData.Instance.GetNextTimeLevelData();
		if(nextTimeLevelData == null)
		{
			timeLevelText.text = currentTimeLevelData.info;
			timeNextLevelText.text = currentTimeLevelData.info;
			timeNextLevelPowerup1Text.text = "0";
			timeNextLevelPowerup2Text.text = "0";
			timeNextLevelPowerup3Text.text = "0";
			timeNextLevelButton.interactable = false;
		}
		else
		{
			timeLevelText.text = currentTimeLevelData.info;
			timeNextLevelText.text = nextTimeLevelData.info;
			timeNextLevelPowerup1Text.text = nextTimeLevelData.powerup1.ToString();
			timeNextLevelPowerup2Text.text = nextTimeLevelData.powerup2.ToString();
			timeNextLevelPowerup3Text.text = nextTimeLevelData.powerup3.ToString();
			bool enabled = true;
			if(powerup1 < nextTimeLevelData.powerup1)
			{
				enabled = false;
			}
			if(powerup2 < nextTimeLevelData.powerup2)
			{
				enabled = false;
			}
			if(powerup3 < nextTimeLevelData.powerup3)
			{
				enabled = false;
			}
			timeNextLevelButton.interactable = enabled;
		}
	}

	void OnTransInStart()
	{
		isTransition = true;
		EnableButtons(false);

		RectTransform rectTransform = this.gameObject.GetComponent<RectTransform>();

		// Enters from the left; the outro leaves to the right at x 900.
		rectTransform.anchoredPosition = new Vector2(-900, 0);
		LeanTween.move(rectTransform, new Vector2(0, 0), 0.4f).setEase(LeanTweenType.easeOutQuad).setOnComplete(OnTransInEnd);
	}

	void OnTransInEnd()
	{
		isTransition = false;
		EnableButtons(true);
	}

	void OnTransOutStart()
	{
		isTransition = true;
		EnableButtons(false);

		RectTransform rectTransform = this.gameObject.GetComponent<RectTransform>();

		rectTransform.anchoredPosition = new Vector2(0, 0);
		LeanTween.move(rectTransform, new Vector2(900, 0), 0.4f).setEase(LeanTweenType.easeOutQuad).setOnComplete(OnTransOutEnd);
	}

	void OnTransOutEnd()
	{
		// Cleared first because OnGameHome hides the panel only when no transition runs.
		isTransition = false;
		OnGameHome();
	}

	void OnGameHome()
	{
		// Ignored during a transition; OnTransOutEnd calls this again once the slide-out ends.
		if(this.gameObject.activeSelf && !isTransition)
		{
			this.gameObject.SetActive(false);
		}
	}

	void OnGameShop()
	{
		if(!this.gameObject.activeSelf)
		{
			this.gameObject.SetActive(true);
		}
		// Redraws before sliding in so the panel arrives with current counts and costs.
		UpdateShop();
		OnTransInStart();
	}

	void EnableButtons(bool enabled)
	{
		speedNextLevelButton.enabled = enabled;
		timeNextLevelButton.enabled = enabled;
		closeButton.enabled = enabled;
	}

	void Close()
	{
		OnTransOutStart();
		// GameController is told right away, while the 0.4 s slide-out is still running.
		GameController.GameHome();
	}

	void SpeedLevelUpgrade()
	{
		if (sound != null && GameData.Instance.GetSoundOn())
		{
			sound.Play();
		}
		// The button is non-interactable when there is no next level or it is unaffordable, so
		// this runs only with an affordable next level.
		GameController.BallSpeedLevelUp(GameData.Instance.GetNextSpeedLevelData());
		// Redraws so the new counts, level labels and button states replace the old ones.
		UpdateShop();
	}

	void TimeLevelUpgrade()
	{
		if (sound != null && GameData.Instance.GetSoundOn())
		{
			sound.Play();
		}
		GameController.BallTimeLevelUp(GameData.Instance.GetNextTimeLevelData());
		UpdateShop();
	}
}
