// Stand-in for the Unity engine (part 8: Input, Screen, Camera, Application, Debug, audio, renderers,
// materials, particles, layers, gizmos and enums), used because no engine runs here.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		public static bool GetKeyDown(KeyCode key) { return Engine.keysDown.Contains(key); }
		public static bool GetKey(KeyCode key) { return Engine.keysDown.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return false; }
		public static Vector3 acceleration { get { return Engine.tilt; } }
		public static Vector3 mousePosition { get { return Engine.pointerPos; } }
		public static bool GetMouseButton(int button) { return button == 0 && Engine.pointerDown; }
		public static bool GetMouseButtonDown(int button) { return false; }
		public static bool GetMouseButtonUp(int button) { return false; }
		public static int touchCount { get { return Engine.pointerDown ? 1 : 0; } }
		public static bool multiTouchEnabled = true;
	}

	public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

	public static class Screen
	{
		public static int width = 1080;
		public static int height = 1920;
		public static int sleepTimeout = SleepTimeout.SystemSetting;
		public static float dpi = 440f;
		public static bool fullScreen = true;
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
		Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
		Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
		Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
	}

	public static class Application
	{
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static bool isMobilePlatform { get { return false; } }
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static int targetFrameRate = -1;
		public static string version = "1.0";
		public static string persistentDataPath { get { return AppContext.BaseDirectory; } }
		public static void Quit() { Engine.quitRequested = true; }
		public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
	}

	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Debug
	{
		public static bool isDebugBuild { get { return false; } }
		public static void Log(object message) { Console.Out.WriteLine(message); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogWarning(object message) { Console.Out.WriteLine("Warning: " + message); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
		public static void LogError(object message) { Console.Out.WriteLine("Error: " + message); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
		public static void LogException(Exception exception) { Console.Out.WriteLine("Exception: " + exception); }
		public static void LogException(Exception exception, Object context) { LogException(exception); }
		public static void Assert(bool condition) { if (!condition) LogError("Assertion failed"); }
		public static void Assert(bool condition, object message) { if (!condition) LogError("Assertion failed: " + message); }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
		public static void Break() { }
	}

	public static class Gizmos
	{
		public static Color color;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}

	public struct LayerMask
	{
		static readonly string[] builtin = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
		static readonly Dictionary<string, int> custom = new Dictionary<string, int>();
		public int value;
		public static implicit operator int(LayerMask m) { return m.value; }
		public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
		public static int NameToLayer(string layerName)
		{
			int i = Array.IndexOf(builtin, layerName);
			if (i >= 0 && layerName != "") return i;
			if (string.IsNullOrEmpty(layerName)) return -1;
			if (!custom.TryGetValue(layerName, out int l)) custom[layerName] = l = 8 + custom.Count;
			return l;
		}
		public static string LayerToName(int layer)
		{
			if (layer >= 0 && layer < builtin.Length) return builtin[layer];
			foreach (KeyValuePair<string, int> kv in custom) if (kv.Value == layer) return kv.Key;
			return "";
		}
		public static int GetMask(params string[] layerNames) { int m = 0; foreach (string n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; } return m; }
	}

	public class Camera : Behaviour
	{
		public bool orthographic = true;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f, farClipPlane = 1000f;
		public Color backgroundColor = Color.black;
		public int cullingMask = -1;
		public float depth;
		public float aspect { get { return (float)Screen.width / Screen.height; } }
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }

		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (Component c in Engine.LiveComponents())
					if (c is Camera cam && cam.isActiveAndEnabled)
					{
						if (cam.CompareTag("MainCamera")) return cam;
						if (first == null) first = cam;
					}
				return first;
			}
		}

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			float h = orthographicSize, w = h * aspect;
			return new Vector3(((p.x - c.x) / w + 1f) * 0.5f, ((p.y - c.y) / h + 1f) * 0.5f, p.z - c.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			Vector3 c = transform.position;
			float h = orthographicSize, w = h * aspect;
			return new Vector3(c.x + (v.x * 2f - 1f) * w, c.y + (v.y * 2f - 1f) * h, c.z + v.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p) { Vector3 v = WorldToViewportPoint(p); return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z); }
		public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z)); }
		public Vector3 ScreenToViewportPoint(Vector3 s) { return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }
	}

	public class AudioClip : Object
	{
		public float length = 1f;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		[NonSerialized] bool playing;
		public bool isPlaying { get { return playing && clip != null; } }
		public void Play() { playing = true; }
		public void Stop() { playing = false; }
		public void Pause() { playing = false; }
		public void UnPause() { playing = true; }
		public void PlayOneShot(AudioClip c) { }
		public void PlayOneShot(AudioClip c, float volumeScale) { }
	}

	public class Texture : Object { public int width, height; }
	public class Texture2D : Texture { }

	public class Shader : Object
	{
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Shader shader;
		public Texture mainTexture;
		public Vector2 mainTextureOffset;
		public Vector2 mainTextureScale = Vector2.one;
		readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		public Material() { }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			name = source.name; color = source.color; shader = source.shader; mainTexture = source.mainTexture;
			mainTextureOffset = source.mainTextureOffset; mainTextureScale = source.mainTextureScale;
			offsets = new Dictionary<string, Vector2>(source.offsets); colors = new Dictionary<string, Color>(source.colors); floats = new Dictionary<string, float>(source.floats);
		}
		public void SetTextureOffset(string name, Vector2 value) { if (name == "_MainTex") mainTextureOffset = value; else offsets[name] = value; }
		public Vector2 GetTextureOffset(string name) { return name == "_MainTex" ? mainTextureOffset : offsets.TryGetValue(name, out Vector2 v) ? v : Vector2.zero; }
		public void SetColor(string name, Color value) { if (name == "_Color") color = value; else colors[name] = value; }
		public Color GetColor(string name) { return name == "_Color" ? color : colors.TryGetValue(name, out Color c) ? c : Color.clear; }
		public void SetFloat(string name, float value) { floats[name] = value; }
		public float GetFloat(string name) { return floats.TryGetValue(name, out float f) ? f : 0f; }
		public bool HasProperty(string name) { return true; }
	}

	public class Renderer : Component
	{
		[SerializeField] Material m_Material;
		[NonSerialized] bool instanced;
		public bool enabled = true;
		public int sortingOrder;
		public string sortingLayerName = "Default";
		public int sortingLayerID;
		public Material sharedMaterial { get { return m_Material; } set { m_Material = value; instanced = false; } }
		public Material material
		{
			get
			{
				if (!instanced) { m_Material = m_Material == null ? new Material() : new Material(m_Material) { name = m_Material.name + " (Instance)" }; instanced = true; }
				return m_Material;
			}
			set { m_Material = value; instanced = true; }
		}
		public Material[] materials { get { return new[] { material }; } set { material = value != null && value.Length > 0 ? value[0] : null; } }
		public Material[] sharedMaterials { get { return new[] { m_Material }; } set { sharedMaterial = value != null && value.Length > 0 ? value[0] : null; } }
		public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
	}

	public class MeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		public bool flipX, flipY;
		public Vector2 size = Vector2.one;
	}

	public class LineRenderer : Renderer { }

	public class ParticleSystem : Component
	{
		[NonSerialized] bool playing;
		public bool playOnAwake = true;
		public bool isPlaying { get { return playing; } }
		public bool isStopped { get { return !playing; } }
		[SerializeField] internal bool emissionEnabled = true;
		public EmissionModule emission { get { return new EmissionModule(this); } }
		public MainModule main { get { return new MainModule(this); } }
		[SerializeField] internal Color startColor = Color.white;
		[SerializeField] internal bool loop = true;
		[SerializeField] internal float duration = 5f;

		public void Play() { Play(true); }
		public void Play(bool withChildren) { playing = true; if (withChildren) foreach (ParticleSystem p in Children()) p.playing = true; }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { playing = false; if (withChildren) foreach (ParticleSystem p in Children()) p.playing = false; }
		public void Pause() { playing = false; }
		public void Clear() { }
		public void Clear(bool withChildren) { }
		public void Simulate(float t) { }
		ParticleSystem[] Children() { return GetComponentsInChildren<ParticleSystem>(true); }
		internal override void EngineEnable() { if (playOnAwake) playing = true; }
		internal override void EngineDisable() { playing = false; }

		public struct EmissionModule
		{
			readonly ParticleSystem ps;
			internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
			public bool enabled { get { return ps.emissionEnabled; } set { ps.emissionEnabled = value; } }
		}

		public struct MainModule
		{
			readonly ParticleSystem ps;
			internal MainModule(ParticleSystem ps) { this.ps = ps; }
			public Color startColor { get { return ps.startColor; } set { ps.startColor = value; } }
			public bool loop { get { return ps.loop; } set { ps.loop = value; } }
			public float duration { get { return ps.duration; } }
		}
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		Mouse0 = 323, Mouse1, Mouse2
	}
}
