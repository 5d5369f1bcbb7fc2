// Stand-in for Unity's UI (UnityEngine.UI) and events (UnityEngine.Events): texts, images, buttons
// and toggles hold their state; the host's Engine.Click presses them. Unity itself cannot be had
// here.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public class UnityEvent
	{
		private readonly List<Action> listeners = new List<Action>();

		public void AddListener(Action call)
		{
			listeners.Add(call);
		}

		public void RemoveAllListeners()
		{
			listeners.Clear();
		}

		public void Invoke()
		{
			foreach (Action call in listeners.ToArray())
				call();
		}
	}

	public class UnityEvent<T0>
	{
		private readonly List<Action<T0>> listeners = new List<Action<T0>>();

		public void AddListener(Action<T0> call)
		{
			listeners.Add(call);
		}

		public void RemoveAllListeners()
		{
			listeners.Clear();
		}

		public void Invoke(T0 arg)
		{
			foreach (Action<T0> call in listeners.ToArray())
				call(arg);
		}
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public class Graphic : Behaviour
	{
		public Color color { get; set; } = Color.white;
	}

	public class Text : Graphic
	{
		public string text { get; set; } = string.Empty;
	}

	public class Image : Graphic
	{
	}

	public class Selectable : Behaviour
	{
		public bool interactable { get; set; } = true;
	}

	public class Button : Selectable
	{
		public UnityEvent onClick { get; } = new UnityEvent();
		public Image image { get; set; }
	}

	public class Toggle : Selectable
	{
		private bool on = true;

		public UnityEvent<bool> onValueChanged { get; } = new UnityEvent<bool>();

		/// <summary>
		/// Setting a new value fires onValueChanged.
		/// </summary>
		public bool isOn {
			get { return on; }
			set {
				if (on == value)
					return;
				on = value;
				onValueChanged.Invoke(value);
			}
		}
	}
}
