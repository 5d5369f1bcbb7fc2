/*
 * Shows and hides a banner and an interstitial ad in reaction to game-state events unless the
 * remove-ads purchase is recorded. Awake creates a hidden bottom banner, preloads an interstitial
 * and subscribes to state events; home, start and continue hide the banner while shop, help,
 * result and the two continue-choice screens show it. Two counters starting at 1 pace the ads:
 * every third refreshing banner show refreshes the banner, and every third result screen shows a
 * loaded interstitial one second later.
 */
using UnityEngine;

public class GoogleAds : MonoBehaviour {

	private GoogleMobileAdBanner banner;
	
	private bool isInterstitialLoaded;
	private int adBannerCount = 1;
	private int adInterstitialCount = 1;
	
	void Awake() {

		// With ads removed nothing is created or subscribed, so none of the handlers below ever
		// run.
		if(GameData.Instance.GetIAP (GameData.REMOVE_AD_ID))
			return;

		isInterstitialLoaded = false;
		adBannerCount = 1;
		adInterstitialCount = 1;
	
		GoogleMobileAd.Init();
		banner = GoogleMobileAd.CreateAdBanner(TextAnchor.LowerCenter, GADBannerSize.SMART_BANNER);
		// Stays hidden until a state handler calls Show.
		banner.ShowOnLoad = false;
		
		GoogleMobileAd.OnInterstitialLoaded += OnInterstitialLoaded;
		GoogleMobileAd.OnInterstitialOpened += OnInterstitialOpened;
		GoogleMobileAd.OnInterstitialClosed += OnInterstitialClosed;

		if(!isInterstitialLoaded) {
			GoogleMobileAd.LoadInterstitialAd();
		}

		GameController.OnGameHome += OnGameHome;
		GameController.OnGameStart += OnGameStart;
		GameController.OnGameContinue += OnGameContinue;
		GameController.OnGameContinueCoin += OnGameContinueCoin;
		GameController.OnGameContinueVideo += OnGameContinueVideo;
		GameController.OnGameShop += OnGameShop;
		GameController.OnGameHelp += OnGameHelp;
		GameController.OnGameResult += OnGameResult;
	}
	
	void OnDestroy() {

		// banner is null only when Awake returned early and subscribed nothing.
		if(banner == null)
			return;

		GoogleMobileAd.OnInterstitialLoaded -= OnInterstitialLoaded;
		GoogleMobileAd.OnInterstitialOpened -= OnInterstitialOpened;
		GoogleMobileAd.OnInterstitialClosed -= OnInterstitialClosed;

		GameController.OnGameHome -= OnGameHome;
		GameController.OnGameStart -= OnGameStart;
		GameController.OnGameContinue -= OnGameContinue;
		GameController.OnGameContinueCoin -= OnGameContinueCoin;
		GameController.OnGameContinueVideo -= OnGameContinueVideo;
		GameController.OnGameShop -= OnGameShop;
		GameController.OnGameHelp -= OnGameHelp;
		GameController.OnGameResult -= OnGameResult;
	}
	
	/// <summary>
	/// The flag is set on load and cleared when the ad opens; closing requests the next one so
	/// another can be loaded for a later result screen.
	/// </summary>
	private void OnInterstitialLoaded() {
		isInterstitialLoaded = true;
	}
	
	private void OnInterstitialOpened() {
		isInterstitialLoaded = false;
	}
	
	private void OnInterstitialClosed() {
		GoogleMobileAd.LoadInterstitialAd();
	}

	private void OnGameHome() {
		
		HideBanner();
	}
	
	private void OnGameStart() {
		
		HideBanner();
	}
	
	private void OnGameContinue() {
		
		HideBanner();
	}
	
	private void OnGameContinueCoin() {
		
		// Continue screens show the banner without counting toward a refresh.
		ShowBanner(false);
	}
	
	private void OnGameContinueVideo() {
		
		ShowBanner(false);
	}
	
	private void OnGameShop() {
		
		ShowBanner();
	}

	private void OnGameHelp() {
		
		ShowBanner();
	}
	
	private void OnGameResult() {
		
		ShowBanner();
		// Delayed one second after the result screen appears.
		Invoke("ShowInterstitial", 1f);	
	}
	
	private void ShowBanner() {

		ShowBanner (true);
	}

	private void ShowBanner(bool refreshing) {
		
		// Checked again so a purchase made during the session stops ads even though Awake already
		// created the banner.
		if(GameData.Instance.GetIAP (GameData.REMOVE_AD_ID))
			return;

		try {
			
			if (banner != null) {
				banner.Show();
				
				if(refreshing) {
					// Counts 3, 6, 9 refresh; since the count rises after each refreshing show,
					// the third shop, help or result visit refreshes.
					if(adBannerCount % 3 == 0) {
						banner.Refresh();
					}
				}
			}
			
			if(refreshing)
				adBannerCount++;
			
		} catch {
			// Plugin errors are logged and swallowed so a failing ad call does not interrupt the
			// state handler.
			Debug.Log("Error showing ads");
		}
	}
	
	private void HideBanner() {

		try {
			if (banner != null) {
				banner.Hide();
			}
		} catch {
		}
	}
	
	private void ShowInterstitial() {
		
		if(GameData.Instance.GetIAP (GameData.REMOVE_AD_ID))
			return;

		try {
			
			// The first result has count 1, so the third, sixth and later results show an
			// interstitial if one is loaded; the count still advances when none is ready.
			if(adInterstitialCount % 3 == 0) {
				
				if(isInterstitialLoaded) {
					GoogleMobileAd.ShowInterstitialAd();
				}
			}
			
			adInterstitialCount++;
			
		} catch {
			Debug.Log("Error showing ads");
		}
	}
}
