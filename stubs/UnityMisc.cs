// Stand-in for the Unity engine (part 8: Input, Screen, Camera, Application, Debug, audio, renderers,
// materials, particles, layers, gizmos and enums), used because no engine runs here.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		public static bool GetKeyDown(KeyCode key) { return Engine.keysDown.Contains(key); }
		public static Vector3 acceleration { get { return Engine.tilt; } }
		public static Vector3 mousePosition { get { return Engine.pointerPos; } }
		public static bool GetMouseButton(int button) { return button == 0 && Engine.pointerDown; }
	}

	public static class SleepTimeout { public const int NeverSleep = -1; }

	public static class Screen
	{
		public static int width = 1080;
		public static int height = 1920;
		public static int sleepTimeout;
	}

	public enum SystemLanguage
	{
		Chinese, English, French, Japanese, Korean, ChineseSimplified, ChineseTraditional
	}

	public static class Application
	{
		public static bool isEditor { get { return false; } }
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		public static void Quit() { Engine.quitRequested = true; }
	}

	public static class Debug
	{
		public static bool isDebugBuild { get { return false; } }
		public static void Log(object message) { Console.Out.WriteLine(message); }
		public static void LogWarning(object message) { Console.Out.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.Out.WriteLine("Error: " + message); }
		public static void LogException(Exception exception) { Console.Out.WriteLine("Exception: " + exception); }
	}

	public static class Gizmos
	{
		public static Color color;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawSphere(Vector3 center, float radius) { }
	}

	public struct LayerMask
	{
		// "Default" is layer 0; the project's own layers follow from 8 in the order first asked for.
		static readonly Dictionary<string, int> layers = new Dictionary<string, int> { { "Default", 0 } };
		public static int NameToLayer(string layerName)
		{
			if (!layers.TryGetValue(layerName, out int l)) layers[layerName] = l = 7 + layers.Count;
			return l;
		}
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public int pixelWidth { get { return Screen.width; } }

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			float h = orthographicSize, w = h * ((float)Screen.width / Screen.height);
			return new Vector3(((p.x - c.x) / w + 1f) * 0.5f, ((p.y - c.y) / h + 1f) * 0.5f, p.z - c.z);
		}
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		[NonSerialized] bool playing;
		public bool isPlaying { get { return playing && clip != null; } }
		public void Play() { playing = true; }
		public void Stop() { playing = false; }
	}

	public class Material : Object
	{
		public Color color = Color.white;
		readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		public Material() { }
		public Material(Material source)
		{
			name = source.name; color = source.color;
			offsets = new Dictionary<string, Vector2>(source.offsets);
		}
		public void SetTextureOffset(string name, Vector2 value) { offsets[name] = value; }
		public Vector2 GetTextureOffset(string name) { return offsets.TryGetValue(name, out Vector2 v) ? v : Vector2.zero; }
	}

	public class Renderer : Component
	{
		[SerializeField] Material m_Material;
		[NonSerialized] bool instanced;
		public Material sharedMaterial { get { return m_Material; } set { m_Material = value; instanced = false; } }
		public Material material
		{
			get
			{
				if (!instanced) { m_Material = m_Material == null ? new Material() : new Material(m_Material) { name = m_Material.name + " (Instance)" }; instanced = true; }
				return m_Material;
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		public Color color = Color.white;
	}

	public class ParticleSystem : Component
	{
		[SerializeField] internal bool emissionEnabled = true;
		public EmissionModule emission { get { return new EmissionModule(this); } }

		public struct EmissionModule
		{
			readonly ParticleSystem ps;
			internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
			public bool enabled { get { return ps.emissionEnabled; } set { ps.emissionEnabled = value; } }
		}
	}

	public enum KeyCode
	{
		Escape = 27
	}
}
