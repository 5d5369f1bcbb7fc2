// Stand-in for Unity's camera, renderer, particle, 3D text and audio components. Nothing is drawn
// or heard: sounds are printed as "sound <clip or object name>". Unity itself cannot be had here.
using System;

namespace UnityEngine
{
	public enum TextAnchor
	{
		LowerCenter
	}

	public class Camera : Behaviour
	{
		public Color backgroundColor { get; set; }
	}

	public class Material
	{
		public Color color { get; set; } = Color.white;
	}

	public class Renderer : Component
	{
		/// <summary>
		/// Each renderer has a material of its own, as Unity's material property gives.
		/// </summary>
		public Material material { get; private set; } = new Material();

		internal override void Cloned()
		{
			material = new Material { color = material.color };
		}
	}

	/// <summary>
	/// Nothing is drawn, so there are no particles to start or stop.
	/// </summary>
	public class ParticleSystem : Component
	{
		public void Play()
		{
		}

		public void Stop()
		{
		}
	}

	public class TextMesh : Component
	{
		public string text { get; set; }
		public Color color { get; set; }
	}

	public class AudioClip : Object
	{
		public AudioClip(string name)
		{
			this.name = name;
		}
	}

	public class AudioSource : Behaviour
	{
		public void Play()
		{
			Console.WriteLine("sound " + gameObject.name);
		}

		public void PlayOneShot(AudioClip clip)
		{
			Console.WriteLine("sound " + (clip != null ? clip.name : gameObject.name));
		}
	}
}
