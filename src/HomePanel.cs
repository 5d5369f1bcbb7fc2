/*
 * Runs the home screen: shows the best score and three powerup counts, animates its widgets in and
 * out with LeanTween, and forwards taps to static GameController calls. GameController events make
 * it show itself, or lock and unlock its buttons while bonus or exit popups are up, and
 * purchase-manager events keep the remove-ad button and GameController's purchase flag in step.
 * Two flags gate input: isTransition while tweens run and isPopup while a popup is open. Buttons
 * are disabled from the start of any transition until the intro ends with no pending bonus, or
 * until a resume arrives.
 */
using UnityEngine;
using UnityEngine.UI;

public class HomePanel : MonoBehaviour
{
	public Text bestscoreText;
	public RectTransform powerupPanel;
	public Text powerup1Text;
	public Text powerup2Text;
	public Text powerup3Text;
	public Image logo;
	public Button startButton;
	public RectTransform buttonPanel;
	public Toggle soundToggle;
	public Button helpButton;
	public Button shopButton;
	public Button leaderboardButton;
	public Button removeadButton;
	/// <summary>
	/// Handle of the looping start-button pulse, kept so the outro can cancel it; null until the
	/// first intro ends.
	/// </summary>
	private LTDescr tween;
	private bool isTransition;
	private bool isPopup;
	
	void Awake ()
	{
		// A purchase already recorded locally starts the button non-interactable; the
		// billing-connect result may later set it either way.
		if(GameData.Instance.GetIAP("remove_ad_flybo"))
		{
			removeadButton.interactable = false;
		}
		
		SA_Singleton<UM_InAppPurchaseManager>.instance.Init();
		
		startButton.onClick.AddListener(() => { StartGame(); });
		soundToggle.onValueChanged.AddListener((bool status) => { ChangeSound(status); });
		// The listener is already attached, so if this changes the toggle's current value,
		// ChangeSound runs and passes the stored setting back to GameController.SoundChange.
		if(GameData.Instance.GetSoundOn())
		{
			soundToggle.isOn = true;
		}
		else
		{
			soundToggle.isOn = false;
		}
		helpButton.onClick.AddListener(() => { Help(); });
		shopButton.onClick.AddListener(() => { Shop(); });
		leaderboardButton.onClick.AddListener(() => { Leaderboard(); });
		removeadButton.onClick.AddListener(() => { RemoveAd(); });
		// Static events hold a reference to this panel; OnDestroy removes every subscription made
		// here.
		GameController.OnGameHome += OnGameHome;
		GameController.OnGameBonus += OnGameBonus;
		GameController.OnGameResume += OnGameResume;
		GameController.OnGameExit += OnGameExit;
		UM_InAppPurchaseManager.OnBillingConnectFinishedAction 	+= OnBillingConnectFinishedAction;
		UM_InAppPurchaseManager.OnPurchaseFlowFinishedAction 	+= OnPurchaseFlowFinishedAction;

	}
	
	void OnDestroy()
	{
		// RemoveAllListeners clears every listener on these buttons, including any added outside
		// this class.
		startButton.onClick.RemoveAllListeners();
		soundToggle.onValueChanged.RemoveAllListeners();
		helpButton.onClick.RemoveAllListeners();
		shopButton.onClick.RemoveAllListeners();
		leaderboardButton.onClick.RemoveAllListeners();
		removeadButton.onClick.RemoveAllListeners();
		GameController.OnGameHome -= OnGameHome;
		GameController.OnGameBonus -= OnGameBonus;
		GameController.OnGameResume -= OnGameResume;
		GameController.OnGameExit -= OnGameExit;
		UM_InAppPurchaseManager.OnBillingConnectFinishedAction 	-= OnBillingConnectFinishedAction;
		UM_InAppPurchaseManager.OnPurchaseFlowFinishedAction 	-= OnPurchaseFlowFinishedAction;

	}
	
	void Start ()
	{
		UpdateText();
	}
	
	void Update ()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			// Escape asks to exit only when the screen is idle; OnGameExit then sets isPopup, so
			// further presses are ignored until a resume.
			if(!isTransition && !isPopup)
			{
				GameController.GameExit();
			}
		}
	}
	
	void UpdateText()
	{
		// Label is the localized prefix plus ": " and the number, e.g. a best score of 42 shows
		// the prefix followed by ": 42".
		bestscoreText.text = Localization.Instance.GetText("best_score") + ": " + GameData.Instance.GetBestScore().ToString();
		powerup1Text.text = GameData.Instance.GetPowerup1().ToString();
		powerup2Text.text = GameData.Instance.GetPowerup2().ToString();
		powerup3Text.text = GameData.Instance.GetPowerup3().ToString();
	}
	
	/// <summary>
	/// Each widget is snapped to an off-screen start before tweening in: logo y 800 to 200, button
	/// panel -1000 to -200, powerup panel 100 to -30, best score -100 to 15.
	/// </summary>
	void OnTransInStart()
	{
		isTransition = true;
		EnableButtons(false);
		
		RectTransform logoRectTransform = logo.GetComponent<RectTransform>();
		logoRectTransform.anchoredPosition = new Vector2(0, 800);
		LeanTween.move(logoRectTransform, new Vector2(0, 200), 0.4f).setEase(LeanTweenType.easeOutQuad);
		
		RectTransform startButtonRectTransform = startButton.GetComponent<RectTransform>();
		// Scale 0 and alpha 0 make the start button begin invisible for its elastic grow and fade.
		startButtonRectTransform.localScale = new Vector3(0, 0, 0);
		Color tempColor = startButton.image.color;
		tempColor.a = 0;
		startButton.image.color = tempColor;
		// This 0.6 s tween is the longest of the intro (the others last 0.4 s or 0.2 s), so
		// OnTransInEnd fires after every widget has arrived.
		LeanTween.scale(startButtonRectTransform, new Vector3(1, 1, 1), 0.6f).setEase(LeanTweenType.easeOutElastic).setOnComplete(OnTransInEnd);
		LeanTween.alpha(startButtonRectTransform, 1, 0.6f).setEase(LeanTweenType.easeOutElastic);
		
		buttonPanel.anchoredPosition = new Vector2(0, -1000);
		LeanTween.move(buttonPanel, new Vector2(0, -200), 0.4f).setEase(LeanTweenType.easeOutQuad);
		
		powerupPanel.anchoredPosition = new Vector2(0, 100);
		LeanTween.move(powerupPanel, new Vector2(0, -30), 0.2f).setEase(LeanTweenType.easeOutQuad);
		
		RectTransform bestscoreTextRectTransform = bestscoreText.GetComponent<RectTransform>();
		bestscoreTextRectTransform.anchoredPosition = new Vector2(0, -100);
		LeanTween.move(bestscoreTextRectTransform, new Vector2(0, 15), 0.2f).setEase(LeanTweenType.easeOutQuad);
	}
	
	void OnTransInEnd()
	{
		isTransition = false;
		// Pulses the start button's alpha from full down to 0.6 and back, forever, until
		// OnTransOutEnd cancels it.
		tween = LeanTween.alpha(startButton.GetComponent<RectTransform>(), 0.6f, 0.8f).setEase(LeanTweenType.easeOutQuad).setLoopPingPong();
		// The bonus check runs only after the intro; when a bonus is pending the buttons stay
		// disabled, and here only OnGameResume turns them back on.
		CheckBonus();
	}
	
	void CheckBonus()
	{
		if(GameData.Instance.CheckNewBonus())
		{
			GameController.GameBonus();
		}
		else
		{
			EnableButtons(true);
		}
	}
	
	/// <summary>
	/// Mirror of the intro; completeAction rides the 0.4 s start-button scale tween, and no other
	/// tween here is longer, so it runs once all widgets are off-screen.
	/// </summary>
	void OnTransOutStart(System.Action completeAction)
	{
		isTransition = true;
		EnableButtons(false);
		
		RectTransform logoRectTransform = logo.GetComponent<RectTransform>();
		logoRectTransform.anchoredPosition = new Vector2(0, 200);
		LeanTween.move(logoRectTransform, new Vector2(0, 800), 0.4f).setEase(LeanTweenType.easeOutQuad);
		
		RectTransform startButtonRectTransform = startButton.GetComponent<RectTransform>();
		startButtonRectTransform.localScale = new Vector3(1, 1, 1);
		LeanTween.scale(startButtonRectTransform, new Vector3(0, 0, 0), 0.4f).setEase(LeanTweenType.easeOutElastic).setOnComplete(completeAction);
		LeanTween.alpha(startButtonRectTransform, 0, 0.4f).setEase(LeanTweenType.easeOutElastic);
		
		buttonPanel.anchoredPosition = new Vector2(0, -200);
		LeanTween.move(buttonPanel, new Vector2(0, -1000), 0.4f).setEase(LeanTweenType.easeOutQuad);
		
		powerupPanel.anchoredPosition = new Vector2(0, -30);
		LeanTween.move(powerupPanel, new Vector2(0, 100), 0.2f).setEase(LeanTweenType.easeOutQuad);
		
		RectTransform bestscoreTextRectTransform = bestscoreText.GetComponent<RectTransform>();
		bestscoreTextRectTransform.anchoredPosition = new Vector2(0, 15);
		LeanTween.move(bestscoreTextRectTransform, new Vector2(0, -100), 0.2f).setEase(LeanTweenType.easeOutQuad);
	}
	
	void OnTransOutEnd()
	{
		isTransition = false;
		if(tween != null)
		{
			// Stops the pulse before the panel is deactivated; tween is still null if no intro has
			// finished yet.
			tween.cancel();
		}
		if(this.gameObject.activeSelf)
		{
			this.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Reactivates the panel hidden by OnTransOutEnd, refreshes counts that may have changed
	/// elsewhere, then replays the intro.
	/// </summary>
	void OnGameHome()
	{
		if(!this.gameObject.activeSelf)
		{
			this.gameObject.SetActive(true);
		}
		UpdateText();
		OnTransInStart();
	}
	
	void OnGameBonus()
	{
		// Popups that arrive during a transition are ignored, leaving isPopup false and the
		// buttons as the transition sets them.
		if(isTransition)
		{
			return;
		}
		EnableButtons(false);
		isPopup = true;
	}
	
	/// <summary>
	/// Counts are reread because the closed popup may have changed them.
	/// </summary>
	void OnGameResume()
	{
		if(isTransition)
		{
			return;
		}
		UpdateText();
		EnableButtons(true);
		isPopup = false;
	}
	
	void OnGameExit()
	{
		if(isTransition)
		{
			return;
		}
		EnableButtons(false);
		isPopup = true;
	}
	
	/// <summary>
	/// Toggles Behaviour.enabled rather than interactable, which leaves interactable free to carry
	/// the remove-ad ownership state.
	/// </summary>
	void EnableButtons(bool enabled)
	{
		startButton.enabled = enabled;
		soundToggle.enabled = enabled;
		helpButton.enabled = enabled;
		removeadButton.enabled = enabled;
		shopButton.enabled = enabled;
		leaderboardButton.enabled = enabled;
	}
	
	void StartGame()
	{
		// The outro starts before GameController is told; OnTransOutEnd then hides this panel 0.4
		// s later.
		OnTransOutStart(OnTransOutEnd);
		GameController.GameStart();
	}
	
	void ChangeSound(bool isOn)
	{
		GameController.SoundChange(isOn);
	}
	
	void Help()
	{
		OnTransOutStart(OnTransOutEnd);
		GameController.GameHelp();
	}
	
	void Shop()
	{
		OnTransOutStart(OnTransOutEnd);
		GameController.GameShop();
	}
	
	void RemoveAd()
	{
		// Already owned: nothing to buy.
		if(GameData.Instance.GetIAP("remove_ad_flybo"))
		{
			return;
		}
		// Purchasing unavailable: the user gets a native message instead of a purchase flow.
		if (!SA_Singleton<UM_InAppPurchaseManager>.instance.IsPurchasingAvailable) 
		{    
			new MobileNativeMessage("IAP", "Not connected!");
			return;
		} 
		SA_Singleton<UM_InAppPurchaseManager>.instance.Purchase("remove_ad_flybo");
	}
	
	void Leaderboard()
	{
		if(SA_Singleton<UM_GameServiceManager>.Instance.ConnectionSate == UM_ConnectionState.CONNECTED) 
		{
			// Submits the current best score before opening the board.
			SA_Singleton<UM_GameServiceManager>.Instance.SubmitScore(GameData.LEADERBOARD_ID, GameData.Instance.GetBestScore());
			SA_Singleton<UM_GameServiceManager>.Instance.ShowLeaderBoardUI(GameData.LEADERBOARD_ID);
		}
		else
		{
			// The handler removes itself in OnPlayerConnected. It is removed first too, so repeated
			// taps before a connection leave one copy that submits the score and opens the board.
			UM_GameServiceManager.OnPlayerConnected -= OnPlayerConnected;
			UM_GameServiceManager.OnPlayerConnected += OnPlayerConnected;
			SA_Singleton<UM_GameServiceManager>.Instance.Connect();
		}
    }
	
	void OnPlayerConnected() 
	{
		// Removing itself makes the handler one-shot, so each connection from a tap submits and
		// opens the board once.
		UM_GameServiceManager.OnPlayerConnected -= OnPlayerConnected;
		Debug.Log("Player Connected");
		SA_Singleton<UM_GameServiceManager>.Instance.SubmitScore(GameData.LEADERBOARD_ID, GameData.Instance.GetBestScore());
		SA_Singleton<UM_GameServiceManager>.Instance.ShowLeaderBoardUI(GameData.LEADERBOARD_ID);
	}
	
	void OnPlayerDisconnected() 
	{
		Debug.Log("Player Disconnected");
	}
	
	/// <summary>
	/// On a successful connect the store's answer overwrites the stored flag in both directions; on
	/// failure the button is disabled whether or not the product is owned.
	/// </summary>
	void OnBillingConnectFinishedAction (UM_BillingConnectionResult result) 
	{
		if(result.isSuccess) 
		{
			Debug.Log("Connected");
			if(SA_Singleton<UM_InAppPurchaseManager>.instance.IsProductPurchased("remove_ad_flybo"))
			{
				GameController.IAP("remove_ad_flybo", true);
				removeadButton.interactable = false;
			}
			else
			{
				GameController.IAP("remove_ad_flybo", false);
				removeadButton.interactable = true;
			}
		} 
		else 
		{
			Debug.Log("Failed to connect"); 
			removeadButton.interactable = false;
		}
	}
	
	void OnPurchaseFlowFinishedAction (UM_PurchaseResult result) 
	{
		if(result.isSuccess) 
		{
			Debug.Log("Product " + result.product.id + " purchase Success");
		} 
		else 
		{
			Debug.Log("Product " + result.product.id + " purchase Failed"); 
		}
		// Ownership is reread from the manager whatever the result, so a failed flow for an item
		// bought earlier still marks it owned.
		if(SA_Singleton<UM_InAppPurchaseManager>.instance.IsProductPurchased("remove_ad_flybo"))
		{
			GameController.IAP("remove_ad_flybo", true);
			removeadButton.interactable = false;
		}
		else
		{
			GameController.IAP("remove_ad_flybo", false);
			removeadButton.interactable = true;
		}
	}
}
