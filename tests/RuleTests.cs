/*
 * Checks the rules the jobs rest on: the level tables, the caps on counts and on the best score,
 * bonus timing, purchase flags, the branches of the continue offer, shop locking, the speed
 * effects of powerups, the starting track and string-file loading. Many facts change the shared
 * GameData and PlayerPrefs directly through GameController and undo the change in a finally block,
 * so later tests see the same counts. Reflection resets the best score that GameData keeps in a
 * private field.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The rules and branches the jobs rest on.
/// </summary>
public class RuleTests : GameTest
{
	[Fact]
	public void LevelTablesGiveInfoFactorAndCosts()
	{
		BallLevelData speed = GameData.Instance.GetSpeedLevelData(3);
		BallLevelData time = GameData.Instance.GetTimeLevelData(3);
		// Speed level 3 is 6% slower, factor 0.94 = 1 - 0.06. Time level 3 adds 1.5 s, which is
		// also its factor.
		Assert.Equal(("Lv3: -6%", 0.94f, 180, 360, 360), (speed.info, speed.factor, speed.powerup1, speed.powerup2, speed.powerup3));
		Assert.Equal(("Lv3: +1.5s", 1.5f, 480, 210, 210), (time.info, time.factor, time.powerup1, time.powerup2, time.powerup3));
		Assert.Equal("Lv0: -0%", GameData.Instance.GetSpeedLevelData(0).info);
		// Time level 11 lies beyond the table, which ends at level 10.
		Assert.Null(GameData.Instance.GetTimeLevelData(11));
	}

	[Fact]
	public void PowerupCountsStopAt9999()
	{
		int p1 = GameData.Instance.GetPowerup1();
		// PowerupScore adds the three deltas. Adding 20000 caps powerup1 at 9999, both in memory
		// and in PlayerPrefs.
		GameController.PowerupScore(20000, 0, 0);
		Assert.Equal(9999, GameData.Instance.GetPowerup1());
		Assert.Equal(9999, PlayerPrefs.GetInt("powerup1"));
		// Adding p1 - 9999 brings the count back to where it was.
		GameController.PowerupScore(p1 - 9999, 0, 0);
	}

	[Fact]
	public void TheBestScoreIsSavedFirstEvenAtZeroThenOnlyWhenBeatenUpTo999999()
	{
		int best = GameData.Instance.GetBestScore();
		try {
			// With PlayerPrefs cleared, even a score of 0 is stored. After 5, a lower 3 leaves it
			// in place, and 1000000 is capped to 999999.
			PlayerPrefs.DeleteAll();
			GameController.BestScore(0);
			Assert.True(PlayerPrefs.HasKey("best_score"));
			GameController.BestScore(5);
			GameController.BestScore(3);
			Assert.Equal(5, PlayerPrefs.GetInt("best_score"));
			GameController.BestScore(1000000);
			Assert.Equal(999999, GameData.Instance.GetBestScore());
			Assert.Equal(999999, PlayerPrefs.GetInt("best_score"));
		} finally {
			// GameData keeps its own bestScore field, so the finally block resets that by
			// reflection as well as the saved key.
			typeof(GameData).GetField("bestScore", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(GameData.Instance, best);
			PlayerPrefs.SetInt("best_score", best);
		}
	}

	[Fact]
	public void AnExpiredBonusTimerMakesANewBonusEachClaimIsCountedAndNoneReadsEmpty()
	{
		PlayerPrefs.SetString("bonus_end_time", DateTime.Now.AddSeconds(-1).ToString());
		// A timer in the past makes a new, unclaimed free bonus of 10 to 29 powerup2. Asking again
		// at once gives false, because the bonus has already been made.
		Assert.True(GameData.Instance.CheckNewBonus());
		BonusData bonus = GameData.Instance.GetBonusData();
		Assert.Equal(GameData.BONUS_FREE, bonus.type);
		Assert.InRange(bonus.powerup2, 10, 29);
		Assert.False(GameData.Instance.isBonusClaimed());
		Assert.False(GameData.Instance.CheckNewBonus());
		int claims = PlayerPrefs.GetInt("bonus_claimed_number");
		// A claim marks the bonus claimed and adds one to bonus_claimed_number.
		GameController.BonusClaim();
		Assert.True(GameData.Instance.isBonusClaimed());
		Assert.Equal(claims + 1, PlayerPrefs.GetInt("bonus_claimed_number"));
		// With all prefs gone, the bonus reads as BONUS_NONE with zero counts.
		PlayerPrefs.DeleteAll();
		bonus = GameData.Instance.GetBonusData();
		Assert.Equal((GameData.BONUS_NONE, 0, 0, 0), (bonus.type, bonus.powerup1, bonus.powerup2, bonus.powerup3));
	}

	[Fact]
	public void PurchasesAreReadFromTheirRecordedFlag()
	{
		Assert.False(GameData.Instance.GetIAP("never_recorded"));
		GameController.IAP("recorded", true);
		Assert.True(GameData.Instance.GetIAP("recorded"));
		GameController.IAP("recorded", false);
		Assert.False(GameData.Instance.GetIAP("recorded"));
	}

	[Fact]
	public void WithoutThirtyOfEachTheContinueOffersOnlyTheVideo()
	{
		Load();
		int p3 = GameData.Instance.GetPowerup3();
		// Taking away all powerup3 leaves one count below 30. The coin panel is then moved to y
		// -1000 and the video panel to -135.
		GameController.PowerupScore(0, 0, -p3);
		try {
			ReachTheContinueOffer();
			Assert.True(Shown("ContinuePanel"));
			Assert.Equal(-1000, ((RectTransform)Engine.Find("ContinuePanel/coinPanel").transform).anchoredPosition.y);
			Assert.Equal(-135, ((RectTransform)Engine.Find("ContinuePanel/videoPanel").transform).anchoredPosition.y);
		} finally {
			GameController.PowerupScore(0, 0, p3);
		}
	}

	[Fact]
	public void AVideoNotWatchedToTheEndShowsTheResult()
	{
		Load();
		TopUp(30);
		ReachTheContinueOffer();
		// A skipped video ends the run: the result shows and the ball stays stopped.
		UnityEngine.Advertisements.Advertisement.result = UnityEngine.Advertisements.ShowResult.Skipped;
		Click("ContinuePanel/videoButton");
		Engine.Run(1);
		Assert.True(Shown("ResultPanel"));
		Assert.Equal(0, Velocity.z);
	}

	[Fact]
	public void TheShopLocksALevelWhenOneCountFallsShort()
	{
		BallLevelData next = GameData.Instance.GetNextSpeedLevelData();
		int[] counts = { GameData.Instance.GetPowerup1(), GameData.Instance.GetPowerup2(), GameData.Instance.GetPowerup3() };
		// Sets powerup1 and powerup2 to exactly the next speed level's cost and powerup3 to one
		// short of it; if that cost were 360, powerup3 would be 359. The finally block adds the
		// same deltas back.
		GameController.PowerupScore(next.powerup1 - counts[0], next.powerup2 - counts[1], next.powerup3 - 1 - counts[2]);
		try {
			Load();
			Click("HomePanel/shopButton");
			Engine.Run(0.5f);
			Assert.False(Engine.Find("ShopPanel/speedNextLevelButton").GetComponent<Button>().interactable);
		} finally {
			GameController.PowerupScore(counts[0] - next.powerup1, counts[1] - next.powerup2, counts[2] - next.powerup3 + 1);
		}
	}

	[Fact]
	public void TheShopLocksTheTopLevel()
	{
		TopUp(9999);
		Load();
		Click("HomePanel/shopButton");
		Engine.Run(0.5f);
		// Buys time levels until there is no next one.
		while (GameData.Instance.GetNextTimeLevelData() != null)
			Click("ShopPanel/timeNextLevelButton");
		Assert.False(Engine.Find("ShopPanel/timeNextLevelButton").GetComponent<Button>().interactable);
		// At the top, the next-level text stays at Lv10 and its cost shows 0.
		Assert.Equal("Lv10: +5s", TextAt("ShopPanel/timeNextLevelText"));
		Assert.Equal("0", TextAt("ShopPanel/timeNextLevelPowerup1Text"));
	}

	[Theory]
	[InlineData(2, 1.15f)]
	[InlineData(3, 0.85f)]
	public void FastAndSlowChangeTheForwardSpeed(int powerup, float factor)
	{
		Load();
		Start();
		if (powerup == 2)
			GameController.Powerup2();
		else
			GameController.Powerup3();
		Engine.Run(0.1f);
		// Forward speed is 12 times the speed factor, times 1.15 for powerup2 or 0.85 for
		// powerup3. At factor 0.94 that gives 12.972 or 9.588.
		Assert.Equal(12 * GameData.Instance.GetCurrentSpeedLevelData().factor * factor, Velocity.z, 3);
	}

	[Fact]
	public void ATapPushesAsHardAgainOnceSlowEnds()
	{
		Load();
		Start();
		float normal = TapPush();
		GameController.Powerup3();
		// Waits at most 600 frames of 1/60 s, that is 10 seconds, for slow to end.
		for (int i = 0; i < 600 && Ball.GetComponent<Ball>().IsPowerStateOn(); i++)
			Fly(1 / 60f);
		Assert.False(Ball.GetComponent<Ball>().IsPowerStateOn());
		Assert.Equal(normal, TapPush(), 3);
	}

	[Fact]
	public void AnInvincibleBallFliesThroughSpikes()
	{
		Load();
		Start();
		GameController.Powerup1();
		Engine.Run(2);
		// With no taps the ball drops below 0 yet keeps moving and no result shows, so spikes do
		// not end the run.
		Assert.True(Ball.transform.position.y < 0);
		Assert.NotEqual(0, Velocity.z);
		Assert.False(Shown("ResultPanel"));
	}

	[Fact]
	public void TheTrackSpans30PiecesWithFixedSpikesFirst()
	{
		Load();
		GameObject[] items = GameObject.FindGameObjectsWithTag("LevelItem");
		Assert.Equal(30, items.Length);
		// Min and max start from the opposite ends, so the loop pulls them to the real extremes.
		float first = 75, last = -12;
		foreach (GameObject item in items) {
			float z = item.transform.position.z;
			first = Math.Min(first, z);
			last = Math.Max(last, z);
			LevelItem piece = item.GetComponent<LevelItem>();
			// Pieces before z 21 carry both first spikes and never a second spike or a powerup.
			if (z < 21)
				Assert.True(piece.topSpike1.activeSelf && piece.bottomSpike1.activeSelf && !piece.topSpike2.activeSelf && !piece.powerup.activeSelf);
		}
		Assert.Equal((-12f, 75f), (first, last));
	}

	[Fact]
	public void StringFilesKeepTheFirstOfADuplicateAndFillAnEmptyValue()
	{
		try {
			// In the test language the first retry is kept, the empty quit gets a fill-in text and
			// the missing score shows in brackets.
			Localization.Instance.SetLanguage("test");
			Assert.Equal("Again", Localization.Instance.GetText("retry"));
			Assert.Equal("No Text for quit found", Localization.Instance.GetText("quit"));
			Assert.Equal("[score]", Localization.Instance.GetText("score"));
			// An unknown language leaves the strings already loaded in place.
			Localization.Instance.SetLanguage("none");
			Assert.Equal("Again", Localization.Instance.GetText("retry"));
		} finally {
			// en is set back so that other tests read the usual texts.
			Localization.Instance.SetLanguage("en");
		}
	}
}
