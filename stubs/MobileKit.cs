// Stand-in for the mobile ads, billing and game-services kit the scripts call. No store, ad network
// or game service is reached: each call prints what it would do. Billing never answers paid; only a
// test's own SetPaidForTest call records a product as paid.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class SA_Singleton<T> where T : SA_Singleton<T>, new()
{
	private static T current;

	public static T instance {
		get {
			if (current == null)
				current = new T();
			return current;
		}
	}

	public static T Instance { get { return instance; } }
}

public class UM_BillingConnectionResult
{
	public bool isSuccess;
}

public class UM_InAppProduct
{
	public string id;
}

public class UM_PurchaseResult
{
	public bool isSuccess;
	public UM_InAppProduct product;
}

public class UM_InAppPurchaseManager : SA_Singleton<UM_InAppPurchaseManager>
{
	public static event Action<UM_BillingConnectionResult> OnBillingConnectFinishedAction;
	public static event Action<UM_PurchaseResult> OnPurchaseFlowFinishedAction;

	private readonly HashSet<string> paid = new HashSet<string>();

	public bool IsPurchasingAvailable { get; private set; }

	/// <summary>
	/// Connects; the result comes on the next frame.
	/// </summary>
	public void Init()
	{
		Engine.Later(() => {
			IsPurchasingAvailable = true;
			if (OnBillingConnectFinishedAction != null)
				OnBillingConnectFinishedAction(new UM_BillingConnectionResult { isSuccess = true });
		});
	}

	/// <summary>
	/// Nothing is paid here, so every purchase flow ends as failed.
	/// </summary>
	public void Purchase(string productId)
	{
		Console.WriteLine("billing: purchase " + productId + " not paid");
		if (OnPurchaseFlowFinishedAction != null)
			OnPurchaseFlowFinishedAction(new UM_PurchaseResult { isSuccess = false, product = new UM_InAppProduct { id = productId } });
	}

	public bool IsProductPurchased(string productId)
	{
		return paid.Contains(productId);
	}

	public void RestorePurchases()
	{
		Console.WriteLine("billing: restore purchases, nothing to restore");
	}

	/// <summary>
	/// For tests only: records the product as paid or not, as a store would after a real purchase
	/// or a refund.
	/// </summary>
	public void SetPaidForTest(string productId, bool isPaid)
	{
		if (isPaid)
			paid.Add(productId);
		else
			paid.Remove(productId);
	}
}

public enum UM_ConnectionState
{
	DISCONNECTED,
	CONNECTED
}

public class UM_GameServiceManager : SA_Singleton<UM_GameServiceManager>
{
	public static event Action OnPlayerConnected;

	private readonly Dictionary<string, long> scores = new Dictionary<string, long>();

	public UM_ConnectionState ConnectionSate { get; private set; }

	public void Connect()
	{
		ConnectionSate = UM_ConnectionState.CONNECTED;
		if (OnPlayerConnected != null)
			OnPlayerConnected();
	}

	public void SubmitScore(string leaderboardId, long score)
	{
		scores[leaderboardId] = score;
	}

	public void ShowLeaderBoardUI(string leaderboardId)
	{
		long score;
		scores.TryGetValue(leaderboardId, out score);
		Console.WriteLine("leaderboard " + leaderboardId + ": " + score);
	}
}

public static class UM_ShareUtility
{
	public static void ShareMedia(string caption, string message)
	{
		Console.WriteLine("share " + caption + ": " + message);
	}
}

public class MobileNativeMessage
{
	public MobileNativeMessage(string title, string message)
	{
		Console.WriteLine(title + ": " + message);
	}
}

public class ImmersiveMode : SA_Singleton<ImmersiveMode>
{
	public void EnableImmersiveMode()
	{
		Console.WriteLine("immersive mode");
	}
}

public enum GADBannerSize
{
	SMART_BANNER
}

public class GoogleMobileAdBanner
{
	public bool ShowOnLoad { get; set; }

	public void Show()
	{
		Console.WriteLine("banner show");
	}

	public void Hide()
	{
		Console.WriteLine("banner hide");
	}

	public void Refresh()
	{
		Console.WriteLine("banner refresh");
	}
}

public static class GoogleMobileAd
{
	public static event Action OnInterstitialLoaded;
	public static event Action OnInterstitialOpened;
	public static event Action OnInterstitialClosed;

	public static void Init()
	{
	}

	public static GoogleMobileAdBanner CreateAdBanner(TextAnchor anchor, GADBannerSize size)
	{
		return new GoogleMobileAdBanner();
	}

	public static void LoadInterstitialAd()
	{
		if (OnInterstitialLoaded != null)
			OnInterstitialLoaded();
	}

	/// <summary>
	/// Prints, then reports the ad opened and closed.
	/// </summary>
	public static void ShowInterstitialAd()
	{
		Console.WriteLine("interstitial");
		if (OnInterstitialOpened != null)
			OnInterstitialOpened();
		if (OnInterstitialClosed != null)
			OnInterstitialClosed();
	}
}
