// Stands in for the Unity engine's art, sound and camera types (Sprite, AudioClip, AudioSource, Shader, Material,
// Renderer, ParticleSystem, Camera, Canvas, CanvasGroup, GUILayout, RectTransformUtility): placeholders that keep
// what is set and carry no data.
using System;

namespace UnityEngine
{
	// A blank placeholder; the host makes them with a name.
	public sealed class Sprite : Object
	{
		public Sprite() { }

		public Sprite(string name) { this.name = name; }
	}

	// A silent placeholder whose length the host may set (1 s by default).
	public sealed class AudioClip : Object
	{
		public AudioClip() { }

		public AudioClip(string name, float length)
		{
			this.name = name;
			this.length = length;
		}

		public float length { get; set; } = 1f;
	}

	// Plays nothing; it is "playing" from Play() until the clip's length has passed (unscaled time), or until
	// Stop/Pause.
	public sealed class AudioSource : Behaviour
	{
		[SerializeField]
		private AudioClip m_Clip;
		[SerializeField]
		private float m_Volume = 1f;
		private bool playing;
		private float startTime;
		private float pausedTime;

		public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }

		private float Elapsed { get { return playing ? Time.unscaledTime - startTime : pausedTime; } }

		public float time
		{
			get
			{
				float length = m_Clip != null ? m_Clip.length : 0f;
				float t = Elapsed;
				return Math.Min(t, length);
			}
		}

		public bool isPlaying
		{
			get { return playing && isActiveAndEnabled && m_Clip != null && Elapsed < m_Clip.length; }
		}

		public void Play()
		{
			playing = true;
			startTime = Time.unscaledTime;
		}

		public void Pause()
		{
			if (playing)
			{
				pausedTime = Elapsed;
				playing = false;
			}
		}

		public void Stop()
		{
			playing = false;
			pausedTime = 0f;
		}
	}

	// A blank placeholder, as loaded from Resources.
	public sealed class Shader : Object { }

	// Draws nothing.
	public sealed class Material : Object
	{
		public Material(Shader shader) { }
	}

	// Draws nothing; keeps its sorting layer.
	public class Renderer : Component
	{
		public string sortingLayerName { get; set; } = "Default";
	}

	// Emits nothing; keeps whether it is playing.
	public sealed class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void Clear() { }
	}

	// The screen and the world share coordinates: the conversions give back the point they are given.
	public sealed class Camera : Behaviour
	{
		// The first active and enabled camera tagged "MainCamera", or null.
		public static Camera main
		{
			get
			{
				foreach (Object o in Engine.FindObjects(typeof(Camera)))
				{
					Camera c = (Camera)o;
					if (c.enabled && c.CompareTag("MainCamera"))
					{
						return c;
					}
				}
				return null;
			}
		}

		public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
	}

	public sealed class Canvas : Behaviour { }

	public sealed class CanvasGroup : Behaviour
	{
		[SerializeField]
		private float m_Alpha = 1f;
		[SerializeField]
		private bool m_Interactable = true;
		[SerializeField]
		private bool m_BlocksRaycasts = true;
		[SerializeField]
		private bool m_IgnoreParentGroups;

		public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
		public bool blocksRaycasts { get { return m_BlocksRaycasts; } set { m_BlocksRaycasts = value; } }
		public bool ignoreParentGroups { get { return m_IgnoreParentGroups; } set { m_IgnoreParentGroups = value; } }
	}

	public sealed class GUILayoutOption { }

	// The immediate-mode GUI draws nothing, so its buttons are never pressed.
	public static class GUILayout
	{
		public static bool Button(string text, params GUILayoutOption[] options) { return false; }
	}

	public static class RectTransformUtility
	{
		// Whether the point lies in the rect's world corners (screen and world coordinates are the same).
		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			Vector3[] corners = new Vector3[4];
			rect.GetWorldCorners(corners);
			float xMin = Math.Min(corners[0].x, corners[2].x), xMax = Math.Max(corners[0].x, corners[2].x);
			float yMin = Math.Min(corners[0].y, corners[2].y), yMax = Math.Max(corners[0].y, corners[2].y);
			return screenPoint.x >= xMin && screenPoint.x <= xMax && screenPoint.y >= yMin && screenPoint.y <= yMax;
		}
	}
}
