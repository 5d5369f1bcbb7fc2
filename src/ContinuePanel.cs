/*
 * Offers to continue a lost run, either by spending powerups or by watching an ad. For the coin
 * event, the panel shows the coin option and also the video option when an ad is ready. For the
 * video event, it shows only the video option, or skips straight to GameResult when no ad is
 * ready. Either way the panel is placed 1200 units below and slides in after a 0.5 s Invoke delay,
 * with its buttons disabled during every slide. A coin continue costs 30 of each powerup. A video
 * continue hides the panel, plays the ad and lets AdCallback decide the outcome.
 */
using UnityEngine;
using UnityEngine.UI;

public class ContinuePanel : MonoBehaviour
{
    /// <summary>
    /// Which option the player picked; Continue branches on it.
    /// </summary>
    private enum State { VIDEO, COIN };

    public UnityAds unityAds;

    /// <summary>
    /// The panel's own RectTransform. It is moved for the slides and resized to fit the options
    /// that are visible.
    /// </summary>
    private RectTransform mainPanel;
    public RectTransform videoPanel;
    public RectTransform coinPanel;

    public Text continueText;
    public Text videoText;

    public Button videoButton;
    public Button coinButton;
    public Button closeButton;

    /// <summary>
    /// Set as soon as a show is requested, before the delayed slide-in starts. This keeps Escape
    /// from closing the panel during the wait or the slide.
    /// </summary>
    private bool isTransition = false;

    private void Awake()
    {
        mainPanel = GetComponent<RectTransform>();
        videoButton.onClick.AddListener(() =>
        {
            Continue(State.VIDEO);
        });
        coinButton.onClick.AddListener(() =>
        {
            Continue(State.COIN);
        });
        closeButton.onClick.AddListener(() =>
        {
            Close();
        });
        GameController.OnGameHome += OnGameHome;
        GameController.OnGameContinueCoin += OnGameContinueCoin;
        GameController.OnGameContinueVideo += OnGameContinueVideo;
    }

    private void OnDestroy()
    {
        videoButton.onClick.RemoveAllListeners();
        coinButton.onClick.RemoveAllListeners();
        closeButton.onClick.RemoveAllListeners();
        GameController.OnGameHome -= OnGameHome;
        GameController.OnGameContinueCoin -= OnGameContinueCoin;
        GameController.OnGameContinueVideo -= OnGameContinueVideo;
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && !isTransition)
        {
            Close();
        }
    }

    private void UpdateText()
    {
        continueText.text = Localization.Instance.GetText("continue");
        videoText.text = Localization.Instance.GetText("watch_video_continue");
    }

    private void OnTransInStart()
    {
        isTransition = true;
        EnableButtons(false);
        mainPanel.anchoredPosition = new Vector2(0.0f, -1200);
        LeanTween.move(mainPanel, new Vector2(0.0f, 0.0f), 0.4f).setEase(LeanTweenType.easeOutQuad).setOnComplete(OnTransInEnd);
    }

    private void OnTransInEnd()
    {
        isTransition = false;
        EnableButtons(true);
    }

    private void OnTransOutStart()
    {
        isTransition = true;
        EnableButtons(false);
        mainPanel.anchoredPosition = new Vector2(0.0f, 0.0f);
        // Slides down 1200 units in 0.4 s. OnTransOutEnd then deactivates the object.
        LeanTween.move(mainPanel, new Vector2(0.0f, -1200), 0.4f).setEase(LeanTweenType.easeOutQuad).setOnComplete(OnTransOutEnd);
    }

    private void OnTransOutEnd()
    {
        isTransition = false;
        if (gameObject.activeSelf)
        {
            gameObject.SetActive(false);
        }
    }

    private void OnGameHome()
    {
        // Hidden even while a slide runs: nothing else hides it during the delayed slide-in.
        if (gameObject.activeSelf)
        {
            gameObject.SetActive(false);
        }
    }

    private void OnGameContinueCoin()
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        // Setting this here also covers the 0.5 s delay before OnTransInStart runs.
        isTransition = true;
        if (unityAds.IsUnityAdReady())
        {
            mainPanel.anchoredPosition = new Vector2(0.0f, -1200);
            // A height of 470 fits both options: coin at -135 and video at -300.
            mainPanel.sizeDelta = new Vector2(mainPanel.sizeDelta.x, 470f);
            videoPanel.anchoredPosition = new Vector2(videoPanel.anchoredPosition.x, -300f);
            coinPanel.anchoredPosition = new Vector2(coinPanel.anchoredPosition.x, -135f);
        }
        else
        {
            mainPanel.anchoredPosition = new Vector2(0.0f, -1200);
            // A height of 305 fits a single option. The video option is parked at -1000, far below
            // that height.
            mainPanel.sizeDelta = new Vector2(mainPanel.sizeDelta.x, 305f);
            videoPanel.anchoredPosition = new Vector2(videoPanel.anchoredPosition.x, -1000f);
            coinPanel.anchoredPosition = new Vector2(coinPanel.anchoredPosition.x, -135f);
        }
        UpdateText();
        Invoke("OnTransInStart", 0.5f);
    }

    private void OnGameContinueVideo()
    {
        if (unityAds.IsUnityAdReady())
        {
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }
            isTransition = true;
            mainPanel.anchoredPosition = new Vector2(0.0f, -1200);
            mainPanel.sizeDelta = new Vector2(mainPanel.sizeDelta.x, 305f);
            videoPanel.anchoredPosition = new Vector2(videoPanel.anchoredPosition.x, -135f);
            coinPanel.anchoredPosition = new Vector2(coinPanel.anchoredPosition.x, -1000f);
            UpdateText();
            Invoke("OnTransInStart", 0.5f);
        }
        else
        {
            // With no ad ready the panel is never shown and the run goes straight to its result.
            GameController.GameResult();
            Debug.Log("Ad Not Ready");
        }
    }

    private void EnableButtons(bool enabled)
    {
        // Setting Button.enabled stops clicks, but the buttons stay visible.
        videoButton.enabled = enabled;
        coinButton.enabled = enabled;
        closeButton.enabled = enabled;
    }

    private void Continue(State state)
    {
        if (state == State.COIN)
        {
            // Costs 30 of each powerup. This matches the p1, p2 and p3 >= 30 test in
            // GamePanel.OnGameOver that raises the coin event.
            GameController.PowerupScore(-30, -30, -30);
            OnTransOutStart();
            GameController.GameContinue();
        }
        else if (state == State.VIDEO)
        {
            // Instead of sliding out, the panel is placed offscreen and deactivated at once,
            // before the ad is shown.
            mainPanel.anchoredPosition = new Vector2(0.0f, -1200);
            OnTransOutEnd();
            unityAds.ShowUnityAd((result) => {
                AdCallback(result);
            });
        }
        else
        {
            Close();
        }
    }

    void AdCallback(string result)
    {
        // Only the exact result "Finished" continues the run; every other result ends it with
        // GameResult.
        if (result == "Finished")
        {
            GameController.GameContinue();
        }
        else
        {
            GameController.GameResult();
        }
    }

    private void Close()
    {
        // GameResult is called right away, without waiting for the slide-out to finish.
        OnTransOutStart();
        GameController.GameResult();
    }

}
