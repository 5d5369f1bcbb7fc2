/*
 * Drives the game through the GameTest helpers, one xunit fact per job a player sees: start-up and
 * home screen, a run with its track, taps, powerups and crash, the continue offer, result, shop,
 * help, daily bonus, sound, remove-ads, leaderboard, quit dialog, ads, texts and frame rate. Each
 * test reads the outcome from GameData, PlayerPrefs, scene objects found by path, and the lines
 * logged to output. Several tests clear output just before the step they check. Sound and purchase
 * settings changed by a test are set back in finally blocks. The last test starts the built
 * program twice over one preferences file to check that progress is stored between runs.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// One test for each job the game sets out to do.
/// </summary>
public class JobTests : GameTest
{
	/// <summary>
	/// A new install is expected to show the saved best score and the three powerup counts, the
	/// button panel at y -200, an enabled start button and no other panel. It also sets the bonus
	/// timer a few seconds ahead.
	/// </summary>
	[Fact]
	public void StartUpSlidesInHomeAndSetsTheFirstBonusTimer()
	{
		Load(newInstall: true);
		Assert.Equal("Best Score: " + GameData.Instance.GetBestScore(), TextAt("HomePanel/bestscoreText"));
		Assert.Equal(GameData.Instance.GetPowerup1().ToString(), TextAt("HomePanel/powerup1Text"));
		Assert.Equal(GameData.Instance.GetPowerup2().ToString(), TextAt("HomePanel/powerup2Text"));
		Assert.Equal(GameData.Instance.GetPowerup3().ToString(), TextAt("HomePanel/powerup3Text"));
		Assert.Equal(-200, ((RectTransform)Engine.Find("HomePanel/buttonPanel").transform).anchoredPosition.y);
		Assert.True(Engine.Find("HomePanel/startButton").GetComponent<Button>().enabled);
		Assert.False(Shown("GamePanel") || Shown("ResultPanel") || Shown("ShopPanel") || Shown("ExitPanel"));
		// The timer is kept as a DateTime string. The 9 to 12 second window leaves room for the
		// time Load itself takes.
		double ahead = DateTime.Parse(PlayerPrefs.GetString("bonus_end_time")).Subtract(DateTime.Now).TotalSeconds;
		Assert.InRange(ahead, 9, 12);
	}

	[Fact]
	public void ARunBuildsTheTrackAndTheCameraLightAndShadowFollowTheBall()
	{
		Load();
		Start();
		Fly(2);
		Vector3 ball = Ball.transform.position;
		Assert.Equal(30, GameObject.FindGameObjectsWithTag("LevelItem").Length);
		// The expected distance of 25.2 scales with the speed level's factor, with one unit of
		// slack either way.
		Assert.InRange(ball.z, 25.2f * GameData.Instance.GetCurrentSpeedLevelData().factor - 1, 25.2f * GameData.Instance.GetCurrentSpeedLevelData().factor + 1);
		// The light is expected 1.6 above the ball and the shadow at the ball's z, both to three
		// decimals.
		Assert.Equal(ball.y + 1.6f, Engine.Find("Light").transform.position.y, 3);
		Assert.Equal(ball.z, Engine.Find("Shadow").transform.position.z, 3);
		Assert.True(Engine.Find("Camera").transform.position.z > 0);
		Assert.Equal("4", TextAt("GamePanel/scoreText"));
	}

	[Fact]
	public void ATapPushesTheBallUp()
	{
		Load();
		Start();
		Engine.Run(0.2f);
		// A tap during a run is expected to give an upward push above 4 and to log the hit sound.
		Assert.True(TapPush() > 4);
		Assert.Contains("sound hit", output.ToString());
	}

	[Fact]
	public void PiecesBehindTheBallMoveToTheFrontWithNewSpikes()
	{
		Load();
		Start();
		Fly(4);
		float ball = Ball.transform.position.z;
		GameObject[] items = GameObject.FindGameObjectsWithTag("LevelItem");
		float[] z = items.Select(item => item.transform.position.z).OrderBy(value => value).ToArray();
		// The rearmost piece is expected only 13 to 19 units behind the ball, so pieces that fell
		// further back must have been reused.
		Assert.InRange(z[0], ball - 19, ball - 13);
		// The 87 span equals the fresh track's -12 to 75 checked in RuleTests, so moving pieces
		// forward keeps the track length.
		Assert.Equal(87, z[29] - z[0], 3);
		// Only pieces beyond 75, the end of the fresh track, can have been moved forward.
		LevelItem[] moved = items.Where(item => item.transform.position.z > 75).Select(item => item.GetComponent<LevelItem>()).ToArray();
		Assert.NotEmpty(moved);
		// XOR is true only when the two differ, so exactly one top spike is on in each moved
		// piece.
		Assert.All(moved, item => Assert.True(item.topSpike1.activeSelf ^ item.topSpike2.activeSelf));
		// At least one moved piece has a powerup or a second spike, which the fixed pieces at the
		// start never have.
		Assert.Contains(moved, item => item.powerup.activeSelf || item.topSpike2.activeSelf || item.bottomSpike2.activeSelf);
	}

	[Fact]
	public void APowerupShowsItsEffectLastsItsTimeAndIsBankedAtGameOver()
	{
		Load();
		Start();
		int before = GameData.Instance.GetPowerup1();
		GameObject piece = GameObject.FindGameObjectsWithTag("LevelItem").First(item => item.transform.position.z > 6);
		GameObject powerup = piece.GetComponent<LevelItem>().powerup;
		// The invincible powerup is told apart by this colour; converting Color32 divides each
		// byte by 255.
		Color invincible = new Color32(180, 185, 70, 255);
		// Init is called again and again until the piece's powerup is shown with exactly that
		// colour, so the loop ends only when Init happens to pick it.
		while (!powerup.activeSelf || !powerup.GetComponent<Renderer>().material.color.Equals(invincible))
			piece.SendMessage("Init");
		// Set 1.2 ahead of the ball, the powerup lies in its path during the next 0.1 second run.
		powerup.transform.position = Ball.transform.position + new Vector3(0, 0, 1.2f);
		Engine.Run(0.1f);

		Assert.False(powerup.activeSelf);
		Assert.Contains(Engine.Objects, obj => obj.activeSelf && obj.GetComponent<PowerupEffect>() != null);
		Assert.Contains(Engine.Objects, obj => obj.activeSelf && obj.GetComponent<TextMesh>() != null && obj.GetComponent<TextMesh>().text == "Invincible");
		// The effect is expected to last 3 seconds plus the time level's factor. At level 3,
		// factor 1.5, that is 4.5 s, and 0.1 plus 4.2 s of running stays 0.2 s short of its end.
		float length = 3 + GameData.Instance.GetCurrentTimeLevelData().factor;
		Engine.Run(length - 0.3f);
		Assert.True(Ball.GetComponent<Ball>().IsPowerStateOn());
		Assert.NotEqual(0, Velocity.z);
		Crash();
		Assert.False(Ball.GetComponent<Ball>().IsPowerStateOn());
		// The collected powerup is added to the powerup1 count when the run ends at the crash.
		Assert.Equal(before + 1, GameData.Instance.GetPowerup1());
	}

	[Fact]
	public void ASpikeHitStopsTheBallShakesTheCameraSavesTheBestAndShowsTheResult()
	{
		Load();
		int best = GameData.Instance.GetBestScore();
		// With no saved best, the first score is saved even if it is lower, which the value of
		// saved below follows.
		bool hadBest = PlayerPrefs.HasKey("best_score");
		Start();
		Crash();
		Vector3 stopped = Ball.transform.position;
		Quaternion camera = Engine.Find("Camera").transform.rotation;
		Engine.Run(0.1f);
		Assert.Equal(stopped, Ball.transform.position);
		Assert.NotEqual(camera, Engine.Find("Camera").transform.rotation);
		Assert.Contains("sound lost", output.ToString());
		int score = int.Parse(TextAt("GamePanel/scoreText"));
		int saved = hadBest ? Math.Max(best, score) : score;
		Assert.Equal(saved, PlayerPrefs.GetInt("best_score"));
		Assert.Equal(saved, GameData.Instance.GetBestScore());
		// A crash right after start gives no continue offer, and after two seconds the result
		// shows the same score.
		Engine.Run(2);
		Assert.False(Shown("ContinuePanel"));
		Assert.Equal("Score: " + score, TextAt("ResultPanel/scoreText"));
	}

	[Fact]
	public void ContinueWithPowerupsTakes30OfEachAndKeepsTheScoreOnce()
	{
		Load();
		// Continuing with powerups costs 30 of each, so each count must reach that first.
		TopUp(30);
		ReachTheContinueOffer();
		int score = int.Parse(TextAt("GamePanel/scoreText"));
		Assert.True(score > 12);
		Assert.True(Shown("ContinuePanel"));
		// The banner is shown as the offer appears, and nothing is logged after it.
		Assert.EndsWith("banner show\n", output.ToString());
		int p2 = GameData.Instance.GetPowerup2();
		Click("ContinuePanel/coinButton");
		Assert.Equal(p2 - 30, GameData.Instance.GetPowerup2());
		// Splitting on banner show and keeping the last piece keeps only what came after the
		// latest show, so the hide must follow it.
		Assert.Contains("banner hide", output.ToString().Split("banner show").Last());
		Fly(1);
		// One more second adds one or two points to the kept score rather than starting from zero.
		Assert.InRange(int.Parse(TextAt("GamePanel/scoreText")), score + 1, score + 2);
		Crash();
		// The second crash goes straight to the result, as a run is offered the continue only
		// once.
		Engine.Run(1.5f);
		Assert.False(Shown("ContinuePanel"));
		Assert.True(Shown("ResultPanel"));
	}

	[Fact]
	public void AFinishedVideoContinuesTheRun()
	{
		Load();
		TopUp(30);
		ReachTheContinueOffer();
		Click("ContinuePanel/videoButton");
		Fly(0.5f);
		// The rewarded video is logged, and afterwards the ball moves forward again with neither
		// panel shown.
		Assert.Contains("ad rewardedVideo", output.ToString());
		Assert.NotEqual(0, Velocity.z);
		Assert.False(Shown("ContinuePanel") || Shown("ResultPanel"));
	}

	[Fact]
	public void TheResultCountsUpAndItsButtonsGoHomeOrOpenTheirTargets()
	{
		Load();
		Start();
		Crash();
		Engine.Run(2);
		Assert.Equal("Score: " + TextAt("GamePanel/scoreText"), TextAt("ResultPanel/scoreText"));
		Assert.Equal("Best Score: " + GameData.Instance.GetBestScore(), TextAt("ResultPanel/bestscoreText"));
		Click("ResultPanel/shareButton");
		Click("ResultPanel/fbButton");
		Click("ResultPanel/twitterButton");
		Click("ResultPanel/moreButton");
		// Share, the two social buttons and more are logged as the share text followed by three
		// open lines, in that order.
		Assert.Contains("share Share: How far can you fly? Try to beat my score! \n", output.ToString());
		Assert.Contains("open https://social.example/studio-page\nopen https://microblog.example/studio\nopen https://playstore.example/apps/dev?id=studio\n", output.ToString());
		// Retry returns to the home panel within half a second.
		Click("ResultPanel/retryButton");
		Engine.Run(0.5f);
		Assert.True(Shown("HomePanel"));
		Assert.False(Shown("ResultPanel"));
	}

	[Fact]
	public void TheShopBuysTheNextSpeedLevelWithPowerups()
	{
		// GameData answers before Load, so the next level and its costs are read before the scene
		// exists.
		BallLevelData next = GameData.Instance.GetNextSpeedLevelData();
		TopUp(next.powerup2);
		int p1 = GameData.Instance.GetPowerup1();
		Load();
		Click("HomePanel/shopButton");
		Engine.Run(0.5f);
		Assert.Equal(next.info, TextAt("ShopPanel/speedNextLevelText"));
		// Buying moves the speed level to the next one, saves it as speed_level, takes its
		// powerup1 cost and refreshes the shop texts.
		Click("ShopPanel/speedNextLevelButton");
		Assert.Equal(next.level, GameData.Instance.GetSpeedLevel());
		Assert.Equal(next.level, PlayerPrefs.GetInt("speed_level"));
		Assert.Equal(p1 - next.powerup1, GameData.Instance.GetPowerup1());
		Assert.Equal(next.info, TextAt("ShopPanel/speedLevelText"));
		Assert.Equal(GameData.Instance.GetPowerup1().ToString(), TextAt("ShopPanel/powerup1Text"));
	}

	[Fact]
	public void HelpShowsItsTextsAndRestoreOnlyOnIos()
	{
		Load();
		Click("HomePanel/helpButton");
		Engine.Run(0.5f);
		Assert.Equal("Tap to push the ball up and fly between the spikes.", TextAt("HelpPanel/help1Text"));
		// The restore button is hidden on the default platform.
		Assert.False(Shown("HelpPanel/restoreButton"));
		Engine.Unload();
		// With UNITY_PLATFORM set to IPhonePlayer before the next Load, the restore button is
		// expected, and its click logs a restore.
		Environment.SetEnvironmentVariable("UNITY_PLATFORM", "IPhonePlayer");
		Load();
		Click("HomePanel/helpButton");
		Engine.Run(0.5f);
		Click("HelpPanel/restoreButton");
		Assert.Contains("billing: restore purchases", output.ToString());
	}

	[Fact]
	public void TheDailyBonusGrantsPowerupsOnceTheTimerIsPast()
	{
		// A timer one second in the past makes the bonus due at Load.
		PlayerPrefs.SetString("bonus_end_time", DateTime.Now.AddSeconds(-1).ToString());
		int p3 = GameData.Instance.GetPowerup3();
		Load();
		Engine.Run(0.7f);
		Assert.True(Shown("BonusPanel"));
		Assert.Equal("Daily Bonus", TextAt("BonusPanel/titleText"));
		int gained = GameData.Instance.GetPowerup3() - p3;
		// The free bonus gives between 10 and 29 powerup3, and the panel shows that gain with a
		// plus sign.
		Assert.InRange(gained, 10, 29);
		Assert.Equal("+" + gained, TextAt("BonusPanel/powerup3/count"));
		double hours = DateTime.Parse(PlayerPrefs.GetString("bonus_end_time")).Subtract(DateTime.Now).TotalHours;
		// The next timer is set 8 hours ahead, and the lower bound allows for the seconds the test
		// has taken.
		Assert.InRange(hours, 7.9, 8);
		Click("BonusPanel/closeButton");
		Assert.False(Shown("BonusPanel"));
		Assert.Equal(GameData.Instance.GetPowerup3().ToString(), TextAt("HomePanel/powerup3Text"));
	}

	[Fact]
	public void TheSoundToggleIsSavedAndSilencesTheGame()
	{
		// Sound is set on first, so the test does not depend on what an earlier test saved, and
		// the finally block sets it on again.
		GameController.SoundChange(true);
		Load();
		Start();
		Engine.Tap();
		Crash();
		Assert.Contains("sound hit", output.ToString());
		Engine.Run(2);
		Click("ResultPanel/retryButton");
		Engine.Run(1);
		try {
			Click("HomePanel/soundToggle");
			Assert.Equal(0, PlayerPrefs.GetInt("sound_on"));
			// Clearing output leaves only what is logged after the toggle, so any sound line would
			// show up.
			output.GetStringBuilder().Clear();
			Start();
			Engine.Tap();
			Crash();
			Assert.DoesNotContain("sound", output.ToString());
		} finally {
			GameController.SoundChange(true);
		}
	}

	[Fact]
	public void RemoveAdsIsNeverPaidHereButARecordedPurchaseTurnsTheButtonAndAdsOff()
	{
		Load();
		Button button = Engine.Find("HomePanel/removeadButton").GetComponent<Button>();
		Click("HomePanel/removeadButton");
		// The purchase is never paid in this build, so the flag stays false and the button stays
		// usable.
		Assert.Contains("billing: purchase remove_ad_flybo not paid", output.ToString());
		Assert.True(button.interactable);
		Assert.False(GameData.Instance.GetIAP(GameData.REMOVE_AD_ID));
		// Once the purchase is marked paid, the same click records it, disables the button and
		// stops the banner. The finally block undoes both the paid mark and the recorded flag.
		UM_InAppPurchaseManager.instance.SetPaidForTest(GameData.REMOVE_AD_ID, true);
		try {
			Click("HomePanel/removeadButton");
			Assert.False(button.interactable);
			Assert.True(GameData.Instance.GetIAP(GameData.REMOVE_AD_ID));
			output.GetStringBuilder().Clear();
			Click("HomePanel/shopButton");
			Assert.DoesNotContain("banner show", output.ToString());
		} finally {
			UM_InAppPurchaseManager.instance.SetPaidForTest(GameData.REMOVE_AD_ID, false);
			GameController.IAP(GameData.REMOVE_AD_ID, false);
		}
	}

	[Fact]
	public void TheLeaderboardConnectsSubmitsTheBestScoreAndShowsTheBoard()
	{
		Load();
		Click("HomePanel/leaderboardButton");
		// The click is expected to connect the game service and submit the best score to lb_flybo.
		Assert.Equal(UM_ConnectionState.CONNECTED, UM_GameServiceManager.Instance.ConnectionSate);
		Assert.Contains("leaderboard lb_flybo: " + GameData.Instance.GetBestScore(), output.ToString());
	}

	[Fact]
	public void BackOnHomeAsksToQuitNoResumesAndYesQuits()
	{
		Load();
		Engine.Back();
		// A frame is run after Back so the key press is handled before the checks.
		Engine.Frame();
		Assert.True(Shown("ExitPanel"));
		Assert.Equal("Quit the game?", TextAt("ExitPanel/text"));
		// The exit dialog pauses the game at time scale 0, and No sets the scale back to 1.
		Assert.Equal(0, Time.timeScale);
		Click("ExitPanel/noButton");
		Assert.False(Shown("ExitPanel"));
		Assert.Equal(1, Time.timeScale);
		Engine.Back();
		Engine.Frame();
		Click("ExitPanel/yesButton");
		Assert.True(Engine.HasQuit);
	}

	[Fact]
	public void TheBannerHidesInPlayAndAnInterstitialFollowsEveryThirdResult()
	{
		Load();
		// Three runs in a row: each start hides the banner, each result shows it, and only the
		// third result also logs an interstitial.
		for (int result = 1; result <= 3; result++) {
			output.GetStringBuilder().Clear();
			Start();
			Assert.EndsWith("banner hide\n", output.ToString());
			Crash();
			Engine.Run(2);
			Assert.Equal(result == 3, output.ToString().Contains("interstitial"));
			Assert.Contains("banner show", output.ToString());
			Click("ResultPanel/retryButton");
			Engine.Run(1);
		}
		Click("HomePanel/helpButton");
		Assert.EndsWith("banner show\n", output.ToString());
	}

	[Fact]
	public void TextsComeFromTheLanguageFileAndAMissingKeyShowsInBrackets()
	{
		Load();
		Assert.Equal("en", Localization.Instance.GetCid());
		Assert.Equal("Retry", Localization.Instance.GetText("retry"));
		Assert.Equal("[no_such_key]", Localization.Instance.GetText("no_such_key"));
	}

	[Fact]
	public void TheFpsTextShowsTheFrameRate()
	{
		Load();
		// The counter is expected to read exactly 60 frames per second, printed with two decimals,
		// in black.
		Assert.Equal("60.00 FPS", TextAt("FPSCounter/FPSText"));
		Assert.Equal(Color.black, Engine.Find("FPSCounter/FPSText").GetComponent<Text>().color);
	}

	[Fact]
	public void ProgressSurvivesARestartOfTheStart()
	{
		// The prefs file is named after this process and deleted before and after, so both child
		// runs share it and nothing is left from earlier.
		string prefs = Path.Combine(Path.GetTempPath(), "game-restart-" + Environment.ProcessId + ".txt");
		File.Delete(prefs);
		// The first run turns sound off and plays a run that ends with a score of 1 within 3
		// seconds.
		string first = RunStart(prefs, "wait 1\nclick HomePanel/soundToggle\nclick HomePanel/startButton\nwait 3\n");
		Assert.Contains("ResultPanel/scoreText: Score: 1", first);
		string second = RunStart(prefs, "wait 1\n");
		// A fresh process reading the same file shows the best score of 1 and the sound still off.
		Assert.Contains("HomePanel/bestscoreText: Best Score: 1\nHomePanel/powerup1Text: 99\n", second);
		Assert.Contains("[HomePanel/soundToggle] off", second);
		File.Delete(prefs);
	}

	/// <summary>
	/// Starts the built program with dotnet, points PLAYERPREFS at the given file, feeds it the
	/// commands on standard input and returns everything it printed.
	/// </summary>
	private static string RunStart(string prefs, string commands)
	{
		var start = new ProcessStartInfo("dotnet", typeof(Scene).Assembly.Location) { RedirectStandardInput = true, RedirectStandardOutput = true };
		start.Environment["PLAYERPREFS"] = prefs;
		using (Process process = Process.Start(start)) {
			process.StandardInput.Write(commands);
			// Closing standard input marks the end of the commands for the child.
			process.StandardInput.Close();
			// Output is read to its end before WaitForExit, so a child that fills the pipe cannot
			// stall both processes.
			string printed = process.StandardOutput.ReadToEnd();
			process.WaitForExit();
			return printed;
		}
	}
}
