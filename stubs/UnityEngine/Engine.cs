// Stand-in for Unity's engine, not Unity itself: the engine's services that the game's scripts
// call. Devices (sound, screen, browser) are not rebuilt: they print what they were asked.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static class Debug
	{
		internal static TextWriter output = Console.Out;

		public static void Log(object message) { output.WriteLine(message); }
	}

	public static class Application
	{
		internal static bool quitting;
		public static string persistentDataPath { get; internal set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "OrganicReactions");
		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

		/// <summary>
		/// In this stub, Quit only sets the flag that Host polls and logs the call. Unity stops the
		/// running player instead, and ignores the call in the Editor.
		/// </summary>
		public static void Quit() { quitting = true; Debug.Log("Application.Quit"); }
		public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
		public static void CaptureScreenshot(string filename) { Debug.Log("CaptureScreenshot " + filename); }
	}

	/// <summary>
	/// Kept in a file under Application.persistentDataPath, written at each change.
	/// </summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> prefs;
		static string file;

		static Dictionary<string, string> Prefs
		{
			get
			{
				string path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
				if (file != path) {
					file = path;
					prefs = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
				}
				return prefs;
			}
		}

		static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(file, JsonSerializer.Serialize(prefs));
		}

		public static void SetString(string key, string value) { Prefs[key] = value; Save(); }
		public static void SetInt(string key, int value) { SetString(key, value.ToString()); }
		public static string GetString(string key, string defaultValue = "") { return Prefs.TryGetValue(key, out string v) ? v : defaultValue; }
		/// <summary>
		/// Ints are stored as their digits. So GetString on a key set by SetInt gives the digits,
		/// and GetInt on non-numeric text throws. Unity keeps the types apart and returns the
		/// default in both cases.
		/// </summary>
		public static int GetInt(string key, int defaultValue = 0) { return Prefs.TryGetValue(key, out string v) ? int.Parse(v) : defaultValue; }
		public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
		public static void DeleteKey(string key) { Prefs.Remove(key); Save(); }
	}

	// Simulated time: each frame adds deltaTime.
	public static class Time
	{
		public static float time { get; internal set; }
		/// <summary>
		/// This is equal to time here, while Unity's fixedTime advances in fixed-timestep steps.
		/// </summary>
		public static float fixedTime { get { return time; } }
		/// <summary>
		/// This stub uses a fixed 0.02 seconds per frame, so a host wait of 1 second runs about 50
		/// frames. Unity measures the real time between frames.
		/// </summary>
		public static float deltaTime { get { return 0.02f; } }
	}

	public static class Random
	{
		static readonly System.Random random = new System.Random();

		// The upper bound is left out.
		public static int Range(int min, int max) { return random.Next(min, max); }
	}

	public static class Mathf
	{
		public static float Floor(float f) { return (float)Math.Floor(f); }
	}

	public enum KeyCode { Escape = 27, Space = 32 }

	public static class Input
	{
		static KeyCode? pressed, down;

		public static bool GetKeyDown(KeyCode key) { return down == key; }

		// For the host: the key is down during the next frame.
		internal static void Press(KeyCode key) { pressed = key; }
		internal static void NextFrame() { down = pressed; pressed = null; }
	}

	public static class Screen
	{
		/// <summary>
		/// The size is a fixed 1280 by 720 here, unlike Unity, which reports the real screen or
		/// window size.
		/// </summary>
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }

		public static Color white { get { return new Color(1, 1, 1); } }
		public static Color black { get { return new Color(0, 0, 0); } }
		public static Color red { get { return new Color(1, 0, 0); } }

		public static Color HSVToRGB(float H, float S, float V)
		{
			float h = (H - (float)Math.Floor(H)) * 6, f = h - (int)h;
			float p = V * (1 - S), q = V * (1 - S * f), t = V * (1 - S * (1 - f));
			switch ((int)h) {
				case 0: return new Color(V, t, p);
				case 1: return new Color(q, V, p);
				case 2: return new Color(p, V, t);
				case 3: return new Color(p, q, V);
				case 4: return new Color(t, p, V);
				default: return new Color(V, p, q);
			}
		}
	}

	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 back { get { return new Vector3(0, 0, -1); } }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public class Texture2D : Object
	{
		public int width, height;
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	// Named after its texture; nothing is drawn.
	public class Sprite : Object
	{
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return new Sprite { name = texture.name };
		}
	}

	public static class Resources
	{
		/// <summary>
		/// Reads Resources/path.png from the build output, its size from the PNG header; null when
		/// there is none.
		/// </summary>
		public static Object Load(string path)
		{
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".png");
			if (!File.Exists(file)) return null;
			byte[] png = File.ReadAllBytes(file);
			return new Texture2D(BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(16)), BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(20))) { name = path };
		}
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public void PlayOneShot(AudioClip clip) { Debug.Log("Sound " + clip.name); }
	}

	public class GUIStyleState
	{
		public Texture2D background;
	}

	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
	}

	public class GUISkin
	{
		public GUIStyle box = new GUIStyle();
	}

	public static class GUI
	{
		public static GUISkin skin = new GUISkin();

		// What OnGUI drew in the last frame: each box's background and text.
		internal static readonly List<string> drawn = new List<string>();

		public static void Box(Rect position, string text) { drawn.Add(skin.box.normal.background?.name + text); }
	}

	public static class JsonUtility
	{
		public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true }); }
	}

	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
	}

	/// <summary>
	/// Real HTTP: a GET, or a POST of the form's fields. error is null on success, else the
	/// failure or the HTTP status; text is the body.
	/// </summary>
	public class WWW
	{
		static readonly HttpClient client = new HttpClient();
		readonly Task<HttpResponseMessage> request;
		string m_Text, m_Error;
		bool read;

		public WWW(string url) { request = client.GetAsync(url); }
		public WWW(string url, WWWForm form) { request = client.PostAsync(url, new FormUrlEncodedContent(form.fields)); }

		public bool isDone { get { return request.IsCompleted; } }
		public string text { get { Read(); return m_Text; } }
		public string error { get { Read(); return m_Error; } }

		void Read()
		{
			if (read) return;
			read = true;
			try {
				HttpResponseMessage response = request.Result;
				m_Text = response.Content.ReadAsStringAsync().Result;
				if (!response.IsSuccessStatusCode) m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e) {
				m_Text = string.Empty;
				m_Error = e.GetBaseException().Message;
			}
		}
	}
}
