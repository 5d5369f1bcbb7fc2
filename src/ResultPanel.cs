/*
 * Result screen that slides up from y -1200 when GameController raises OnGameResult, counts the
 * score and best score up from 0, and offers navigation and sharing buttons. OnGameResult sets
 * isTransition at once and writes zeros; after 0.2 s InitData starts the counting tweens (each
 * delayed 0.6 s more), and after 0.5 s the slide-in begins and ends by enabling the buttons.
 * Leaving slides it back down; the OnTransOutEnd* callbacks clear isTransition before calling the
 * hide handlers, which skip while a transition runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResultPanel : MonoBehaviour
{
	public Text bestscoreText;
	public Text scoreText;
	public Button retryButton;
	public Button shareButton;
	public Button fbButton;
	public Button twitterButton;
	public Button closeButton;
	public Button moreButton;
	public Text retryText;
	public Text moreText;
	private bool isTransition;
	private string scoreStr;
	private string bestscoreStr;

	void Awake ()
	{
		// Parks the panel off-screen until the first slide-in.
		this.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -1200);
		// The retry button is wired to Home, not Retry.
		retryButton.onClick.AddListener(() => { Home(); });
		moreButton.onClick.AddListener(() => { More(); });
		shareButton.onClick.AddListener(() => { Share(); });
		fbButton.onClick.AddListener(() => { Fb(); });
		twitterButton.onClick.AddListener(() => { Twitter(); });
		closeButton.onClick.AddListener(() => { Close(); });

		GameController.OnGameHome += OnGameHome;
		GameController.OnGameStart += OnGameStart;
		GameController.OnGameResult += OnGameResult;
	}

	void OnDestroy()
	{
		retryButton.onClick.RemoveAllListeners();
		moreButton.onClick.RemoveAllListeners();
		shareButton.onClick.RemoveAllListeners();
		fbButton.onClick.RemoveAllListeners();
		twitterButton.onClick.RemoveAllListeners();
		closeButton.onClick.RemoveAllListeners();
		GameController.OnGameHome -= OnGameHome;
		GameController.OnGameStart -= OnGameStart;
		GameController.OnGameResult -= OnGameResult;
	}

	void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			if(!isTransition)
			{
				// Escape goes through Close, which leads to Home, and is ignored while any
				// transition runs.
				Close();
			}
		}
	}

	void InitData()
	{
		bestscoreStr = Localization.Instance.GetText("best_score");
		scoreStr = Localization.Instance.GetText("score");
		// LeanTween.value feeds UpdateScore floats from 0 up to the score over 0.8 s; with the 0.2
		// s Invoke and 0.6 s delay it runs from 0.8 s to 1.6 s after the result, after the 0.5–0.9
		// s slide-in.
		LeanTween.value(this.gameObject, UpdateScore, 0, GameData.Instance.GetCurScore(), 0.8f).setDelay(0.6f);
		LeanTween.value(this.gameObject, UpdateBestScore, 0, GameData.Instance.GetBestScore(), 0.8f).setDelay(0.6f);
	}

	void UpdateText()
	{
		// Zeros match the starting value of the count-up that InitData schedules.
		bestscoreText.text = Localization.Instance.GetText("best_score") + ": 0";
		scoreText.text = Localization.Instance.GetText("score") + ": 0";
		moreText.text = Localization.Instance.GetText("more");
		retryText.text = Localization.Instance.GetText("retry");
	}

	void UpdateScore(float value)
	{
		// The cast truncates, e.g. 41.7 shows 41; the last update carries the end value itself.
		scoreText.text = scoreStr + ": " + (int)value;
	}

	void UpdateBestScore(float value)
	{
		bestscoreText.text = bestscoreStr + ": " + (int)value;
	}

	void OnTransInStart()
	{
		isTransition = true;
		EnableButtons(false);

		RectTransform rectTransform = this.gameObject.GetComponent<RectTransform>();

		rectTransform.anchoredPosition = new Vector2(0, -1200);
		LeanTween.move(rectTransform, new Vector2(0, 0), 0.4f).setEase(LeanTweenType.easeOutQuad).setOnComplete(OnTransInEnd);
	}

	void OnTransInEnd()
	{
		isTransition = false;
		EnableButtons(true);
	}

	void OnTransOutStart(System.Action action)
	{
		isTransition = true;
		EnableButtons(false);

		RectTransform rectTransform = this.gameObject.GetComponent<RectTransform>();

		rectTransform.anchoredPosition = new Vector2(0, 0);
		// action runs only after the panel is fully off-screen.
		LeanTween.move(rectTransform, new Vector2(0, -1200), 0.4f).setEase(LeanTweenType.easeOutQuad).setOnComplete(action);
	}

	void OnTransOutEndGameHome()
	{
		isTransition = false;
		// OnGameHome hides the panel only when isTransition is false, so the flag is cleared
		// first.
		OnGameHome();
	}

	void OnTransOutEndGameStart()
	{
		isTransition = false;
		OnGameStart();
	}
	
	void OnGameHome()
	{
		// Skipped during a transition; the out-transition's end callback hides the panel instead.
		if(this.gameObject.activeSelf && !isTransition)
		{
			this.gameObject.SetActive(false);
		}
	}

	void OnGameStart()
	{
		if(this.gameObject.activeSelf && !isTransition)
		{
			this.gameObject.SetActive(false);
		}
	}

	void OnGameResult()
	{
		if(!this.gameObject.activeSelf)
		{
			this.gameObject.SetActive(true);
		}
		// Set before the delayed slide-in so Escape and the hide handlers wait for it.
		isTransition = true;
		UpdateText();
		// Invoke looks the method up by its name string, so renaming InitData or OnTransInStart
		// breaks these calls without a compile error.
		Invoke("InitData", 0.2f);
		Invoke("OnTransInStart", 0.5f);
	}

	void EnableButtons(bool enabled)
	{
		retryButton.enabled = enabled;
		moreButton.enabled = enabled;
		shareButton.enabled = enabled;
		fbButton.enabled = enabled;
		twitterButton.enabled = enabled;
		closeButton.enabled = enabled;
	}

	void Retry()
	{
		OnTransOutStart(OnTransOutEndGameStart);
		GameController.GameStart();
	}

	void Home()
	{
		OnTransOutStart(OnTransOutEndGameHome);
		GameController.GameHome();
	}

	void Fb()
	{
		Application.OpenURL("https://social.example/studio-page");
	}

	void Twitter()
	{
		Application.OpenURL("https://microblog.example/studio");
	}

	void Share()
	{
		// Stays empty on platforms other than Android and iPhone, so the shared text is the
		// localized line followed by a space.
		string url = string.Empty;
		if(Application.platform == RuntimePlatform.Android)
		{
			url = "https://playstore.example/apps/details?id=com.studio.game.flybo";
		}
		else if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			url = "https://appstore.example/app/flybo";
		}
		string content = Localization.Instance.GetText("share2") + " " + url;
		UM_ShareUtility.ShareMedia(Localization.Instance.GetText("share"), content);
	}

	void More()
	{
		if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			Application.OpenURL("https://appstore.example/developer/studio");
		}
		else
		{
			Application.OpenURL("https://playstore.example/apps/dev?id=studio");
		}
	}

	void Close()
	{
		Home();
	}
}
