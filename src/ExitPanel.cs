/*
 * Shows a quit confirmation with the localized "quit" text when GameController raises its exit
 * event, and hides it on the home or resume events. Yes quits through Application.Quit, while No
 * or Escape calls GameController.GameResume.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class ExitPanel : MonoBehaviour
{
    public Text text;

    public Button yesButton;
    public Button noButton;

    private void Awake()
    {
        yesButton.onClick.AddListener(() =>
        {
            Yes();
        });
        noButton.onClick.AddListener(() =>
        {
            No();
        });
        GameController.OnGameHome += OnGameHome;
        GameController.OnGameResume += OnGameResume;
        GameController.OnGameExit += OnGameExit;
    }

    private void OnDestroy()
    {
        yesButton.onClick.RemoveAllListeners();
        noButton.onClick.RemoveAllListeners();
        GameController.OnGameHome -= OnGameHome;
        GameController.OnGameResume -= OnGameResume;
        GameController.OnGameExit -= OnGameExit;
    }

    private void Update()
    {
        // There is no transition guard here. Update only runs while the panel is active, so Escape
        // only answers while the panel is shown.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            No();
        }
    }

    private void UpdateText()
    {
        text.text = Localization.Instance.GetText("quit");
    }

    private void OnGameHome()
    {
        if (gameObject.activeSelf)
        {
            gameObject.SetActive(false);
        }
    }

    private void OnGameResume()
    {
        if (gameObject.activeSelf)
        {
            gameObject.SetActive(false);
        }
    }

    private void OnGameExit()
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        UpdateText();
    }

    private void Yes()
    {
        // Application.Quit has no effect inside the Unity Editor.
        Application.Quit();
    }

    private void No()
    {
        GameController.GameResume();
    }
}
