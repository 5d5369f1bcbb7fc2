using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Starts the game: loads the scene, then reads one command a line (tap, back, click PATH,
/// wait SECONDS, quit) and prints the screen after each.
/// </summary>
public static class Program
{
	public static void Main()
	{
		Engine.Load(Scene.Build);
		Engine.Frame();
		Print();
		string line;
		while (!Engine.HasQuit && (line = Console.ReadLine()) != null) {
			string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
			float seconds = 0;
			if (words.Length == 0) {
				continue;
			} else if (words[0] == "quit") {
				break;
			} else if (words[0] == "tap") {
				Engine.Tap();
			} else if (words[0] == "back") {
				Engine.Back();
			} else if (words[0] == "click" && words.Length == 2) {
				if (!Engine.Click(words[1])) {
					Console.WriteLine("nothing to click at " + words[1]);
					continue;
				}
			} else if (!(words[0] == "wait" && words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))) {
				Console.WriteLine("unknown command: " + line);
				continue;
			}
			Engine.Run(Math.Max(seconds, 1 / 60f));
			Print();
		}
		Engine.Unload();
	}

	/// <summary>
	/// Each active Text and TextMesh as "PATH: text", each active Button and Toggle as "[PATH]"
	/// with its state, then the ball's position.
	/// </summary>
	private static void Print()
	{
		foreach (GameObject obj in Engine.Objects) {
			if (!obj.activeInHierarchy)
				continue;
			string path = Engine.PathOf(obj);
			Text text = obj.GetComponent<Text>();
			TextMesh mesh = obj.GetComponent<TextMesh>();
			Selectable control = obj.GetComponent<Selectable>();
			if (text != null && text.enabled)
				Console.WriteLine(path + ": " + text.text);
			if (mesh != null)
				Console.WriteLine(path + ": " + mesh.text);
			if (control != null) {
				Toggle toggle = control as Toggle;
				string off = (toggle != null && !toggle.isOn) ? " off" : "";
				string disabled = (control.enabled && control.interactable) ? "" : " disabled";
				Console.WriteLine("[" + path + "]" + off + disabled);
			}
		}
		Vector3 ball = GameObject.FindGameObjectWithTag("Ball").transform.position;
		Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "ball {0:F2} {1:F2} {2:F2}", ball.x, ball.y, ball.z));
	}
}
