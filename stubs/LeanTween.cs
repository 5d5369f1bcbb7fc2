// Stand-in for the LeanTween plug-in: a small working replacement whose tweens the engine stand-in
// advances each frame on scaled time. Only the calls the scripts make are here.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public enum LeanTweenType
{
	linear,
	easeOutQuad,
	easeOutElastic,
	easeShake
}

public class LTDescr
{
	internal GameObject target;
	internal float duration;
	internal Action begin;
	internal Action<float> apply;
	private LeanTweenType ease = LeanTweenType.linear;
	private float delay;
	private float elapsed;
	private bool started;
	private bool pingPong;
	private bool backwards;
	private int loops = 1;
	private Action onComplete;

	public LTDescr setEase(LeanTweenType ease)
	{
		this.ease = ease;
		return this;
	}

	public LTDescr setDelay(float delay)
	{
		this.delay = delay;
		return this;
	}

	public LTDescr setOnComplete(Action onComplete)
	{
		this.onComplete = onComplete;
		return this;
	}

	/// <summary>
	/// Goes there and back for ever.
	/// </summary>
	public LTDescr setLoopPingPong()
	{
		pingPong = true;
		loops = -1;
		return this;
	}

	/// <summary>
	/// Starts again from the beginning for ever, or as often as setRepeat says.
	/// </summary>
	public LTDescr setLoopClamp()
	{
		loops = -1;
		return this;
	}

	public LTDescr setRepeat(int repeat)
	{
		loops = repeat;
		return this;
	}

	public void cancel()
	{
		LeanTween.tweens.Remove(this);
	}

	/// <summary>
	/// Advances the tween; true once it has finished and called its completion.
	/// </summary>
	internal bool Step(float dt)
	{
		if (delay > 0) {
			delay -= dt;
			if (delay > 0)
				return false;
			dt = -delay;
		}
		if (!started) {
			started = true;
			if (begin != null)
				begin();
		}
		elapsed += dt;
		float t = duration > 0 ? Math.Min(elapsed / duration, 1f) : 1f;
		apply(Ease(backwards ? 1 - t : t));
		if (t < 1)
			return false;
		if (loops > 0)
			loops--;
		if (loops == 0) {
			if (onComplete != null)
				onComplete();
			return true;
		}
		elapsed = 0;
		if (pingPong)
			backwards = !backwards;
		return false;
	}

	private float Ease(float t)
	{
		switch (ease) {
		case LeanTweenType.easeOutQuad:
			return t * (2 - t);
		case LeanTweenType.easeOutElastic:
			return t <= 0 || t >= 1 ? t : (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * 2 * Math.PI / 3) + 1);
		case LeanTweenType.easeShake:
			// Swings out and back twice, fading, and ends where it started.
			return (float)(Math.Sin(4 * Math.PI * t) * (1 - t));
		default:
			return t;
		}
	}
}

public static class LeanTween
{
	internal static readonly List<LTDescr> tweens = new List<LTDescr>();

	private static LTDescr Add(GameObject target, float time, Action begin, Action<float> apply)
	{
		var tween = new LTDescr { target = target, duration = time, begin = begin, apply = apply };
		tweens.Add(tween);
		return tween;
	}

	private static float Lerp(float from, float to, float t)
	{
		return from + (to - from) * t;
	}

	public static LTDescr move(RectTransform rect, Vector2 to, float time)
	{
		Vector2 from = new Vector2();
		return Add(rect.gameObject, time, () => from = rect.anchoredPosition, t => rect.anchoredPosition = new Vector2(Lerp(from.x, to.x, t), Lerp(from.y, to.y, t)));
	}

	public static LTDescr moveY(GameObject gameObject, float to, float time)
	{
		float from = 0;
		return Add(gameObject, time, () => from = gameObject.transform.position.y, t => {
			Vector3 position = gameObject.transform.position;
			position.y = Lerp(from, to, t);
			gameObject.transform.position = position;
		});
	}

	public static LTDescr scale(RectTransform rect, Vector3 to, float time)
	{
		Vector3 from = new Vector3();
		return Add(rect.gameObject, time, () => from = rect.localScale, t => rect.localScale = new Vector3(Lerp(from.x, to.x, t), Lerp(from.y, to.y, t), Lerp(from.z, to.z, t)));
	}

	/// <summary>
	/// Fades the Image or Text on that object.
	/// </summary>
	public static LTDescr alpha(RectTransform rect, float to, float time)
	{
		Graphic graphic = rect.GetComponent<Graphic>();
		float from = 0;
		return Add(rect.gameObject, time, () => from = graphic.color.a, t => {
			Color color = graphic.color;
			color.a = Lerp(from, to, t);
			graphic.color = color;
		});
	}

	/// <summary>
	/// Tints the object's renderer.
	/// </summary>
	public static LTDescr color(GameObject gameObject, Color to, float time)
	{
		Material material = gameObject.GetComponent<Renderer>().material;
		Color from = new Color();
		return Add(gameObject, time, () => from = material.color, t => material.color = Color.LerpUnclamped(from, to, t));
	}

	public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
	{
		return Add(gameObject, time, null, t => callOnUpdate(Lerp(from, to, t)));
	}

	public static LTDescr value(GameObject gameObject, Action<Color> callOnUpdate, Color from, Color to, float time)
	{
		return Add(gameObject, time, null, t => callOnUpdate(Color.LerpUnclamped(from, to, t)));
	}

	/// <summary>
	/// Turns the object by up to the given degrees about its own axis, as the eased value goes.
	/// </summary>
	public static LTDescr rotateAroundLocal(GameObject gameObject, Vector3 axis, float add, float time)
	{
		float done = 0;
		return Add(gameObject, time, null, t => {
			gameObject.transform.localRotation = gameObject.transform.localRotation * Quaternion.AngleAxis((t - done) * add, axis);
			done = t;
		});
	}

	/// <summary>
	/// Stops every tween on the object without completing it.
	/// </summary>
	public static void cancel(GameObject gameObject)
	{
		tweens.RemoveAll(tween => tween.target == gameObject);
	}

	internal static void Update(float dt)
	{
		foreach (LTDescr tween in tweens.ToArray()) {
			if (tweens.Contains(tween) && tween.Step(dt))
				tweens.Remove(tween);
		}
	}

	internal static void Clear()
	{
		tweens.Clear();
	}
}
