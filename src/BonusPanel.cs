/*
 * Shows the daily bonus panel when GameController raises its bonus event, and hides the panel on
 * the home or resume events. Each time the panel opens, it asks GameData to refresh the bonus. If
 * the bonus is already claimed, the three powerup rows are hidden and a countdown to the bonus end
 * time is shown. If an unclaimed free bonus is waiting, its amounts are shown, credited through
 * GameController.PowerupScore and marked as claimed. Close, whether from the button or Escape,
 * only calls GameController.GameResume; the panel is actually hidden in OnGameResume.
 */
using UnityEngine;
using UnityEngine.UI;

public class BonusPanel : MonoBehaviour
{
    public Text titleText;
    public GameObject powerup1;
    public GameObject powerup2;
    public GameObject powerup3;
    public Text countdownText;
    private Text p1Text, p2Text, p3Text;
    public Button closeButton;
    private AudioSource sound;
    /// <summary>
    /// True while the scale-in tween runs, so Escape cannot close the panel halfway through the
    /// animation.
    /// </summary>
    private bool isTransition = false;

    private bool isCountdownBonus;
    private bool isBonusClaimed;
    /// <summary>
    /// Seconds since the countdown was last redrawn. CheckBonus sets it to 1 so the next Update
    /// redraws at once.
    /// </summary>
    private float currTime;
    private System.DateTime countdownTime;
    private System.TimeSpan diff;

    private void Awake()
    {
        p1Text = powerup1.GetComponentInChildren<Text>();
        p2Text = powerup2.GetComponentInChildren<Text>();
        p3Text = powerup3.GetComponentInChildren<Text>();
        sound = GetComponent<AudioSource>();

        closeButton.onClick.AddListener(() =>
        {
            Close();
        });
        GameController.OnGameHome += OnGameHome;
        GameController.OnGameBonus += OnGameBonus;
        GameController.OnGameResume += OnGameResume;
    }

    private void OnDestroy()
    {
        closeButton.onClick.RemoveAllListeners();
        GameController.OnGameHome -= OnGameHome;
        GameController.OnGameBonus -= OnGameBonus;
        GameController.OnGameResume -= OnGameResume;
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && !isTransition)
        {
            Close();
        }
        if (isCountdownBonus)
        {
            currTime += Time.deltaTime;
            if(currTime >= 1)
            {
                diff = countdownTime.Subtract(System.DateTime.Now);
                // Days are folded into the hour field, so a span of 1 day 2 h 5 m 9 s reads
                // 26:05:09.
                countdownText.text = string.Format("{0:00}:{1:00}:{2:00}", (diff.Hours + (diff.Days * 24)), diff.Minutes, diff.Seconds);
                currTime = 0f;
                // When the countdown expires the bonus is checked again. If it is still claimed,
                // the countdown restarts from the new end time.
                if (diff.TotalSeconds <= 0) { CheckBonus(); }
            }
        }
    }

    private void CheckBonus()
    {
        GameData.Instance.CheckNewBonus();
        isBonusClaimed = GameData.Instance.isBonusClaimed();
        BonusData bonus = GameData.Instance.GetBonusData();
        if (isBonusClaimed)
        {
            powerup1.SetActive(false);
            powerup2.SetActive(false);
            powerup3.SetActive(false);
            countdownText.text = string.Empty;
            // An end time that cannot be parsed falls back to 24 hours from now.
            if (!System.DateTime.TryParse(bonus.endTime, out countdownTime)) { countdownTime = System.DateTime.Now.AddHours(24); }
            isCountdownBonus = true;
        }
        else if(bonus.type == GameData.BONUS_FREE)
        {
            powerup1.SetActive(true);
            powerup2.SetActive(true);
            powerup3.SetActive(true);
            p1Text.text = "+" + bonus.powerup1.ToString();
            p2Text.text = "+" + bonus.powerup2.ToString();
            p3Text.text = "+" + bonus.powerup3.ToString();
            countdownText.text = string.Empty;
            if (!System.DateTime.TryParse(bonus.endTime, out countdownTime)) { countdownTime = System.DateTime.Now.AddHours(24); }
            // After a fresh claim the countdown stays off, so the countdown text is left empty.
            isCountdownBonus = false;
            GameController.PowerupScore(bonus.powerup1, bonus.powerup2, bonus.powerup3);
            GameController.BonusClaim();
            if(sound != null && GameData.Instance.GetSoundOn()) { sound.Play(); }
        }

        // Covers every branch, including a bonus that is neither claimed nor free. In that case
        // only this reset happens.
        currTime = 1f;
    }

    private void OnGameHome()
    {
        if (gameObject.activeSelf)
        {
            gameObject.SetActive(false);
        }
    }

    private void OnGameBonus()
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        titleText.text = Localization.Instance.GetText("daily_bonus");
        CheckBonus();
        OnTransInStart();
    }

    private void OnGameResume()
    {
        if (gameObject.activeSelf)
        {
            gameObject.SetActive(false);
        }
    }

    private void OnTransInStart()
    {
        isTransition = true;
        var rect = GetComponent<RectTransform>();
        // The panel starts at zero scale and grows to full size over 0.6 s with an elastic ease.
        // OnTransInEnd then clears isTransition.
        rect.localScale = new Vector3(0.0f, 0.0f, 0.0f);
        LeanTween.scale(rect, new Vector3(1.0f, 1.0f, 1.0f), 0.6f).setEase(LeanTweenType.easeOutElastic).setOnComplete(OnTransInEnd);
    }

    private void OnTransInEnd()
    {
        isTransition = false;
    }

    private void Close()
    {
        GameController.GameResume();
    }
}
