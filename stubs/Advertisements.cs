// Stand-in for the Unity Ads service (UnityEngine.Advertisements): an ad is always ready and
// "showing" one prints its placement and reports a result at once.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Failed,
		Skipped,
		Finished
	}

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		/// <summary>
		/// What the next ads report; Finished unless a test sets another result.
		/// </summary>
		public static ShowResult result = ShowResult.Finished;

		public static bool IsReady(string placementId)
		{
			return true;
		}

		public static void Show(string placementId, ShowOptions options)
		{
			Console.WriteLine("ad " + placementId);
			if (options.resultCallback != null)
				options.resultCallback(result);
		}
	}
}
