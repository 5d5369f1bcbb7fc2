/*
 * Wraps Unity Ads for the "rewardedVideo" placement: one method reports readiness, the other shows
 * the ad and passes the result's name to the caller's callback.
 */
using UnityEngine;
using System;
using UnityEngine.Advertisements;

public class UnityAds : MonoBehaviour
{
	public bool IsUnityAdReady()
	{
		return Advertisement.IsReady("rewardedVideo");
	}

	public void ShowUnityAd(Action<string> callback)
	{
		Advertisement.Show("rewardedVideo", new ShowOptions
		{
			resultCallback = result =>
			{
				Debug.Log(result.ToString());
				callback.Invoke(result.ToString());
			}
		});
	}
}
