using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Loads the scene as the start does and drives it as a player would. GameData and the other
/// singletons live for the whole process, so tests compare with what they read first.
/// </summary>
public abstract class GameTest : IDisposable
{
	private static readonly TextWriter console = Console.Out;
	protected readonly StringWriter output = new StringWriter();

	static GameTest()
	{
		string prefs = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId + ".txt");
		Environment.SetEnvironmentVariable("PLAYERPREFS", prefs);
		AppDomain.CurrentDomain.ProcessExit += (sender, e) => File.Delete(prefs);
	}

	/// <summary>
	/// Loads the scene and waits until the home panel has slid in.
	/// </summary>
	protected void Load(bool newInstall = false)
	{
		if (newInstall)
			PlayerPrefs.DeleteAll();
		Console.SetOut(output);
		Engine.Load(Scene.Build);
		Engine.Run(1);
	}

	public void Dispose()
	{
		Engine.Unload();
		Console.SetOut(console);
		Environment.SetEnvironmentVariable("UNITY_PLATFORM", null);
		Advertisement.result = ShowResult.Finished;
	}

	protected static GameObject Ball { get { return GameObject.FindGameObjectWithTag("Ball"); } }

	protected static Vector3 Velocity { get { return Ball.GetComponent<Rigidbody>().velocity; } }

	protected static string TextAt(string path)
	{
		return Engine.Find(path).GetComponent<Text>().text;
	}

	protected static bool Shown(string path)
	{
		return Engine.Find(path).activeInHierarchy;
	}

	protected static void Click(string path)
	{
		Assert.True(Engine.Click(path), "cannot click " + path);
		Engine.Frame();
	}

	protected static void Start()
	{
		Click("HomePanel/startButton");
		Engine.Run(0.1f);
	}

	/// <summary>
	/// Taps once and returns how much faster the ball rises 0.1 s later.
	/// </summary>
	protected static float TapPush()
	{
		float before = Velocity.y;
		Engine.Tap();
		Engine.Run(0.1f);
		return Velocity.y - before;
	}

	/// <summary>
	/// Taps whenever the ball sinks below the middle of the gap, for the given seconds.
	/// </summary>
	protected static void Fly(float seconds)
	{
		for (int i = 0; i < seconds * 60; i++) {
			if (Ball.transform.position.y < 8 && Velocity.y < 0)
				Engine.Tap();
			Engine.Frame();
		}
	}

	/// <summary>
	/// Flies a run past a score of 12 into a spike and waits for the continue offer to slide in.
	/// </summary>
	protected static void ReachTheContinueOffer()
	{
		Start();
		Fly(7);
		Crash();
		Engine.Run(1);
	}

	/// <summary>
	/// Adds power-ups so that each count is at least the given number.
	/// </summary>
	protected static void TopUp(int least)
	{
		GameData data = GameData.Instance;
		GameController.PowerupScore(Math.Max(0, least - data.GetPowerup1()), Math.Max(0, least - data.GetPowerup2()), Math.Max(0, least - data.GetPowerup3()));
	}

	/// <summary>
	/// Stops tapping until a spike ends the run.
	/// </summary>
	protected static void Crash()
	{
		for (int i = 0; i < 600 && Velocity.z != 0; i++)
			Engine.Frame();
	}
}
