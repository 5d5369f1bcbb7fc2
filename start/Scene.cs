using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Creates what the scene file would hold, with blank placeholder art: camera, light, ball, shadow,
/// floor, the controller, the prefabs the pools copy and the canvas with every panel. Each UI field
/// of a panel gets a child object named after the field.
/// </summary>
public static class Scene
{
	public static void Build()
	{
		// As the project settings would set it, so one tap lifts the ball about three units.
		Physics.gravity = new Vector3(0, -40, 0);

		GameObject ball = new GameObject("Ball", typeof(Rigidbody), typeof(BoxCollider), typeof(AudioSource), typeof(Renderer));
		ball.tag = "Ball";
		ball.transform.position = new Vector3(0, 10, 0);
		Ball ballScript = ball.AddComponent<Ball>();
		ballScript.trailer = Node(ball, "trailer");
		ballScript.soundHit = new AudioClip("hit");
		ballScript.soundLost = new AudioClip("lost");
		ballScript.soundPowerup = new AudioClip("powerup");

		new GameObject("Camera", typeof(Camera)).AddComponent<CameraFollower>().target = ball;
		new GameObject("Light").AddComponent<LightFollower>().target = ball;
		new GameObject("Shadow", typeof(Renderer)).AddComponent<BallShadowFollower>().target = ball;
		new GameObject("Floor").AddComponent<Floor>();

		// The track piece sits at x -1.5; its children line up with the ball's lane at x 0. Bottom
		// spikes reach up to y 2 and 4, top spikes down to 16 and 14, each far beyond.
		GameObject levelItem = Prefab("LevelItem");
		levelItem.tag = "LevelItem";
		LevelItem item = levelItem.AddComponent<LevelItem>();
		item.powerup = Trigger(levelItem, "powerup", 9, 1, typeof(Renderer), typeof(PowerupItem));
		item.bottomSpike1 = Trigger(levelItem, "bottomSpike1", -4999, 10002, typeof(Spike));
		item.bottomSpike2 = Trigger(levelItem, "bottomSpike2", -4998, 10004, typeof(Spike));
		item.topSpike1 = Trigger(levelItem, "topSpike1", 5016, 10000, typeof(Spike));
		item.topSpike2 = Trigger(levelItem, "topSpike2", 5014, 10000, typeof(Spike));
		GameObject effect = Prefab("powerupEffect", typeof(ParticleSystem), typeof(PowerupEffect));
		GameObject text = Prefab("powerupText", typeof(TextMesh), typeof(PowerupText));

		GameObject controller = new GameObject("GameController", typeof(GameController), typeof(TouchController), typeof(GoogleAds));
		UnityAds unityAds = controller.AddComponent<UnityAds>();
		LevelGenerator generator = controller.AddComponent<LevelGenerator>();
		generator.levelItems = new GameObject[] { levelItem };
		generator.effect = effect;
		generator.text = text;

		// Panels are made in this order so that on Back the home panel, which opens the exit
		// prompt, runs before the popups that close on it.
		GameObject canvas = new GameObject("Canvas", typeof(RectTransform));
		Panel<HomePanel>(canvas);
		Panel<GamePanel>(canvas);
		Panel<ContinuePanel>(canvas).unityAds = unityAds;
		Panel<ResultPanel>(canvas);
		Panel<ShopPanel>(canvas, typeof(AudioSource));
		// The restore label sits on its button, so it hides with it off iOS.
		HelpPanel help = Panel<HelpPanel>(canvas);
		help.restoreText.transform.parent = help.restoreButton.transform;
		BonusPanel bonus = Panel<BonusPanel>(canvas, typeof(AudioSource));
		bonus.powerup1 = Node(bonus.gameObject, "powerup1", typeof(RectTransform), typeof(Image));
		bonus.powerup2 = Node(bonus.gameObject, "powerup2", typeof(RectTransform), typeof(Image));
		bonus.powerup3 = Node(bonus.gameObject, "powerup3", typeof(RectTransform), typeof(Image));
		foreach (GameObject powerup in new[] { bonus.powerup1, bonus.powerup2, bonus.powerup3 })
			Node(powerup, "count", typeof(RectTransform), typeof(Text));
		Panel<ExitPanel>(canvas);
		Panel<FPSCounter>(canvas);
	}

	private static GameObject Node(GameObject parent, string name, params Type[] components)
	{
		GameObject obj = new GameObject(name, components);
		obj.transform.parent = parent.transform;
		return obj;
	}

	/// <summary>
	/// Prefabs are kept inactive, so only their pooled copies live.
	/// </summary>
	private static GameObject Prefab(string name, params Type[] components)
	{
		GameObject obj = new GameObject(name, components);
		obj.SetActive(false);
		return obj;
	}

	/// <summary>
	/// A trigger box of the given height centred at y, in the ball's lane.
	/// </summary>
	private static GameObject Trigger(GameObject parent, string name, float y, float height, params Type[] components)
	{
		GameObject obj = Node(parent, name, components);
		obj.transform.localPosition = new Vector3(1.5f, y, 0);
		BoxCollider box = obj.AddComponent<BoxCollider>();
		box.size = new Vector3(1, height, 1);
		box.isTrigger = true;
		return obj;
	}

	/// <summary>
	/// A panel named after its script, with a child for each Text, Image, Button, Toggle and
	/// RectTransform field, named after the field.
	/// </summary>
	private static T Panel<T>(GameObject canvas, params Type[] components) where T : MonoBehaviour
	{
		GameObject panel = Node(canvas, typeof(T).Name, components.Append(typeof(RectTransform)).ToArray());
		T script = panel.AddComponent<T>();
		foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance)) {
			if (field.FieldType == typeof(Button)) {
				GameObject obj = Node(panel, field.Name, typeof(RectTransform), typeof(Image), typeof(Button));
				obj.GetComponent<Button>().image = obj.GetComponent<Image>();
				field.SetValue(script, obj.GetComponent<Button>());
			} else if (field.FieldType == typeof(Text)) {
				field.SetValue(script, Node(panel, field.Name, typeof(RectTransform), typeof(Text)).GetComponent<Text>());
			} else if (field.FieldType == typeof(Image)) {
				field.SetValue(script, Node(panel, field.Name, typeof(RectTransform), typeof(Image)).GetComponent<Image>());
			} else if (field.FieldType == typeof(Toggle)) {
				field.SetValue(script, Node(panel, field.Name, typeof(RectTransform), typeof(Toggle)).GetComponent<Toggle>());
			} else if (field.FieldType == typeof(RectTransform)) {
				field.SetValue(script, Node(panel, field.Name, typeof(RectTransform)).transform);
			}
		}
		return script;
	}
}
