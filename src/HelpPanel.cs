/*
 * Help screen shown when GameController raises its help event. It slides in from x = -900 and out
 * to x = +900, 0.4 s each way. Close starts the slide-out and at once calls
 * GameController.GameHome. While isTransition is set, OnGameHome leaves the panel active so the
 * slide can finish. OnTransOutEnd then clears the flag and calls OnGameHome again to deactivate
 * it.
 */
using UnityEngine;
using UnityEngine.UI;

public class HelpPanel : MonoBehaviour
{
    public Text restoreText;
    public Text help1Text;
    public Text help2Text;

    public Button closeButton;
    public Button restoreButton;

    private bool isTransition = false;

    private void Awake()
    {
        // The restore-purchases button is only shown and wired on iPhone. On every other platform
        // it is hidden and gets no listener.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            restoreButton.gameObject.SetActive(true);
            restoreButton.onClick.AddListener(() =>
            {
                RestoreIAP();
            });
        }
        else
        {
            restoreButton.gameObject.SetActive(false);	
        }

        closeButton.onClick.AddListener(() =>
        {
            Close();
        });

        GameController.OnGameHome += OnGameHome;
        GameController.OnGameHelp += OnGameHelp;
    }

    private void OnDestroy()
    {
        restoreButton.onClick.RemoveAllListeners();
        closeButton.onClick.RemoveAllListeners();

        GameController.OnGameHome -= OnGameHome;
        GameController.OnGameHelp -= OnGameHelp;
    }

    private void Update()
    {
        // Escape is ignored during either slide, so a close cannot restart the animation partway
        // through.
        if (Input.GetKeyDown(KeyCode.Escape) && !isTransition)
        {
            Close();
        }
    }

    private void UpdateText()
    {
        restoreText.text = Localization.Instance.GetText("restore");
        help1Text.text = Localization.Instance.GetText("help1");
        help2Text.text = Localization.Instance.GetText("help2");
    }

    private void OnTransInStart()
    {
        isTransition = true;
        EnableButtons(false);
        var rect = gameObject.GetComponent<RectTransform>();
        rect.anchoredPosition = new Vector2(-900.0f, 0.0f);
        LeanTween.move(rect, new Vector2(0.0f, 0.0f), 0.4f).setEase(LeanTweenType.easeOutQuad).setOnComplete(OnTransInEnd);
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
        var rect = gameObject.GetComponent<RectTransform>();
        rect.anchoredPosition = new Vector2(0.0f, 0.0f);
        LeanTween.move(rect, new Vector2(900.0f, 0.0f), 0.4f).setEase(LeanTweenType.easeOutQuad).setOnComplete(OnTransOutEnd);
    }

    private void OnTransOutEnd()
    {
        isTransition = false;
        OnGameHome();
    }

    private void OnGameHome()
    {
        // A home event that arrives during a slide is ignored. OnTransOutEnd repeats the call once
        // the flag is cleared.
        if (gameObject.activeSelf && !isTransition)
        {
            gameObject.SetActive(false);
        }
    }

    private void OnGameHelp()
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        UpdateText();
        OnTransInStart();
    }

    private void EnableButtons(bool enabled)
    {
        // Only the close button is toggled, so the restore button stays usable during slides.
        closeButton.enabled = enabled;
    }

    private void RestoreIAP()
    {
        // If the ad-removal purchase is already recorded, there is nothing to restore.
        if (GameData.Instance.GetIAP("remove_ad_flybo")) { return; }

        if (!UM_InAppPurchaseManager.instance.IsPurchasingAvailable)
        {
            // Reports "Not connected!" through MobileNativeMessage and stops without trying a
            // restore.
            new MobileNativeMessage("IAP", "Not connected!");
            return;
        }
        UM_InAppPurchaseManager.instance.RestorePurchases();
    }

    private void Close()
    {
        OnTransOutStart();
        GameController.GameHome();
    }


}
