// Stand-in for the Unity engine (namespace UnityEngine), which no registry serves. It is not the engine:
// it holds the members that the game's scripts call, working plainly enough for them to run (a scene of
// GameObjects, the player loop, 2D bodies and circle triggers, GUI calls recorded as the screen), and a
// few members for the host that plays the engine's part: Application.Register and Step, Resources.Add,
// the settable Input and Screen fields, GUI.drawn and GUI.click, Social.reports.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool destroyed;

		internal virtual bool Gone() { return destroyed; }

		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.Gone(); }
		public static bool operator ==(Object a, Object b) { return ReferenceEquals(a, b) || !a && !b; }
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		// Clones a GameObject with its children and components; the clone's script fields that pointed
		// inside the original point at the matching parts of the clone.
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			var map = new Dictionary<Object, Object>();
			// Only a GameObject can be cloned here, and the rotation argument is ignored, the
			// clone keeping the original's angles; Unity also clones a lone component and applies
			// the rotation.
			var clone = ((GameObject)original).Copy(map);
			foreach (var b in map.Values.OfType<MonoBehaviour>())
				b.Repoint(map);
			clone.name = original.name + "(Clone)";
			clone.transform.position = position;
			clone.Join();
			return clone;
		}

		static readonly List<Object> doomed = new List<Object>();

		// As in Unity, the object goes at the end of the frame.
		public static void Destroy(Object obj) { doomed.Add(obj); }

		internal static void Sweep()
		{
			foreach (var obj in doomed)
			{
				if (obj is GameObject go)
				{
					go.Leave();
					foreach (var g in go.Tree())
						g.destroyed = true;
				}
				obj.destroyed = true;
			}
			doomed.Clear();
		}
	}

	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> scene = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();
		bool active = true;

		public GameObject(string name) : this(name, true) { }

		GameObject(string name, bool join)
		{
			this.name = name;
			transform = Add(new Transform());
			if (join)
				scene.Add(this);
		}

		public Transform transform { get; private set; }
		public Rigidbody2D rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public T GetComponent<T>() where T : Component { return components.OfType<T>().FirstOrDefault(); }
		public T AddComponent<T>() where T : Component, new() { return Add(new T()); }
		public void SetActive(bool value) { active = value; }

		public static GameObject Find(string name) { return scene.FirstOrDefault(g => g.name == name && g.activeInHierarchy); }

		internal bool activeInHierarchy { get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		T Add<T>(T c) where T : Component
		{
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		internal IEnumerable<GameObject> Tree()
		{
			return new[] { this }.Concat(transform.children.SelectMany(t => t.gameObject.Tree())).ToList();
		}

		internal GameObject Copy(Dictionary<Object, Object> map)
		{
			var go = new GameObject(name, false) { active = active };
			map[this] = go;
			map[transform] = go.transform;
			go.transform.eulerAngles = transform.eulerAngles;
			go.transform.localScale = transform.localScale;
			// Components are copied shallowly, so a field holding a list or an array of non-engine
			// values stays shared by original and clone, where Unity gives the clone its own copy
			// of serialized fields.
			foreach (var c in components.Where(c => !(c is Transform)))
				map[c] = go.Add(c.Clone());
			foreach (var t in transform.children)
			{
				var child = t.gameObject.Copy(map).transform;
				child.parent = go.transform;
				child.local = t.local;
			}
			return go;
		}

		// Joins the running scene; Awake is called at once, as for an object instantiated during play.
		internal void Join()
		{
			var tree = Tree();
			scene.AddRange(tree);
			foreach (var b in tree.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList())
				Application.Send(b, "Awake");
		}

		// Keeps a prefab out of the scene.
		internal void Leave() { scene.RemoveAll(Tree().Contains); }
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public Rigidbody2D rigidbody2D { get { return gameObject.rigidbody2D; } }
		public Renderer renderer { get { return gameObject.renderer; } }

		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }

		internal override bool Gone() { return destroyed || gameObject.destroyed; }
		internal virtual Component Clone() { return (Component)MemberwiseClone(); }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		// Points the script's fields (objects and arrays of them) that lead inside a copied prefab at the copies.
		internal void Repoint(Dictionary<Object, Object> map)
		{
			const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (var type = GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
				foreach (var f in type.GetFields(all))
				{
					Object to;
					if (f.GetValue(this) is Object o && map.TryGetValue(o, out to))
						f.SetValue(this, to);
					else if (f.GetValue(this) is Object[] array)
					{
						var copy = (Object[])array.Clone();
						for (int i = 0; i < copy.Length; i++)
							if (!ReferenceEquals(copy[i], null) && map.TryGetValue(copy[i], out to))
								copy[i] = to;
						f.SetValue(this, copy);
					}
				}
		}
	}

	public class Transform : Component
	{
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		internal Vector3 local;
		Vector3 angles;
		public Vector3 localScale = new Vector3(1, 1, 1);

		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				var at = position;
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
				position = at;
			}
		}

		// A child keeps its offset from its parent.
		public Vector3 position
		{
			// Only the parent's position is added: a parent's rotation and scale do not turn or
			// stretch its children, as they do in Unity.
			get { return parentTransform == null ? local : parentTransform.position + local; }
			set { local = parentTransform == null ? value : value - parentTransform.position; }
		}

		public Vector3 eulerAngles
		{
			get { return angles; }
			set { angles = new Vector3(Wrap(value.x), Wrap(value.y), Wrap(value.z)); }
		}

		public Vector3 up
		{
			get
			{
				float z = angles.z * System.MathF.PI / 180;
				return new Vector3(-System.MathF.Sin(z), System.MathF.Cos(z), 0);
			}
		}

		public void LookAt(Transform target)
		{
			var d = target.position - position;
			const float deg = 180 / System.MathF.PI;
			eulerAngles = new Vector3(-System.MathF.Asin(d.y / d.magnitude) * deg, System.MathF.Atan2(d.x, d.z) * deg, 0);
		}

		static float Wrap(float a)
		{
			a %= 360;
			return a < 0 ? a + 360 : a;
		}
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float drag;
		internal Vector2 force;

		public void AddForce(Vector2 f) { force = force + f; }

		// One fixed step for a body of mass 1: the force moves the velocity, drag slows it, the velocity moves the body.
		internal void Move()
		{
			// No gravity acts here and the body never turns, whereas a Unity Rigidbody2D falls
			// under a gravity scale of 1 by default.
			velocity = (velocity + force * Time.deltaTime) * (1 / (1 + Time.deltaTime * drag));
			force = new Vector2(0, 0);
			transform.position = transform.position + (Vector3)(velocity * Time.deltaTime);
		}
	}

	// A circle; every collider here is a trigger.
	public class Collider2D : Component
	{
		public float radius = 0.5f;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material = new Material();

		internal override Component Clone()
		{
			var r = (Renderer)base.Clone();
			r.material = new Material { values = new Dictionary<string, object>(material.values) };
			return r;
		}
	}

	public class Material : Object
	{
		internal Dictionary<string, object> values = new Dictionary<string, object>();

		public void SetTexture(string name, Texture value) { values[name] = value; }
		public void SetColor(string name, Color value) { values[name] = value; }
		public Texture GetTexture(string name) { return values.TryGetValue(name, out var v) ? (Texture)v : null; }
		public Color GetColor(string name) { return values.TryGetValue(name, out var v) ? (Color)v : default(Color); }
	}

	// Named placeholders for art, sound and fonts.
	public class Texture : Object { }
	public class Texture2D : Texture { }
	public class AudioClip : Object { }
	public class Font : Object { }
	public class GUISkin : Object { }

	public class AudioSource : Behaviour
	{
		public float pitch = 1;
		public AudioClip clip;
		public bool isPlaying { get; private set; }

		/// <summary>
		/// No sound plays, and isPlaying stays true until Stop, while in Unity it returns to false
		/// when a clip that does not loop ends.
		/// </summary>
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class TextMesh : Component
	{
		public Color color;
	}

	public class Camera : Behaviour
	{
		const float orthographicSize = 5;

		/// <summary>
		/// The first active object with a Camera counts, whatever its tag or enabled state; Unity's
		/// Camera.main takes an enabled camera tagged MainCamera.
		/// </summary>
		public static Camera main { get { return GameObject.scene.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c); } }

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float unit = 2 * orthographicSize / Screen.height;
			var c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) * unit, c.y + (p.y - Screen.height / 2f) * unit, c.z + p.z);
		}
	}

	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y) { this.x = x; this.y = y; }

		public float magnitude { get { return System.MathF.Sqrt(x * x + y * y); } }

		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
		public static Vector2 operator *(Vector2 a, float f) { return new Vector2(a.x * f, a.y * f); }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 right { get { return new Vector3(1, 0, 0); } }
		public float magnitude { get { return System.MathF.Sqrt(x * x + y * y + z * z); } }

		public static float Angle(Vector3 from, Vector3 to)
		{
			float d = (from.x * to.x + from.y * to.y + from.z * to.z) / (from.magnitude * to.magnitude);
			return System.MathF.Acos(System.Math.Clamp(d, -1, 1)) * 180 / System.MathF.PI;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float f) { return new Vector3(a.x * f, a.y * f, a.z * f); }
	}

	public struct Vector4
	{
		public float x, y, z, w;

		public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Vector4 operator *(Vector4 a, float f) { return new Vector4(a.x * f, a.y * f, a.z * f, a.w * f); }
		public static implicit operator Color(Vector4 v) { return new Color(v.x, v.y, v.z, v.w); }
	}

	public struct Quaternion
	{
		public static Quaternion identity { get { return new Quaternion(); } }
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color(float r, float g, float b) : this(r, g, b, 1) { }
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

		public static Color green { get { return new Color(0, 1, 0); } }
		public static Color red { get { return new Color(1, 0, 0); } }
		public static Color black { get { return new Color(0, 0, 0); } }
	}

	public struct Rect
	{
		/// <summary>
		/// The arguments are dropped, so a Rect carries no position or size, unlike Unity's.
		/// </summary>
		public Rect(float x, float y, float width, float height) { }
	}

	public enum TextAnchor { UpperCenter, UpperRight, MiddleLeft, MiddleRight, LowerCenter }

	public static class Mathf
	{
		public static int Abs(int v) { return System.Math.Abs(v); }
		public static float Abs(float v) { return System.Math.Abs(v); }
		public static float Sin(float v) { return System.MathF.Sin(v); }

		// The shortest signed difference from current to target, in -180..180 degrees.
		public static float DeltaAngle(float current, float target)
		{
			float d = ((target - current) % 360 + 360) % 360;
			return d > 180 ? d - 360 : d;
		}

		public static float LerpAngle(float a, float b, float t) { return a + DeltaAngle(a, b) * System.Math.Clamp(t, 0, 1); }
	}

	public static class Random
	{
		static System.Random rng = new System.Random();

		public static int seed { set { rng = new System.Random(value); } }

		public static int Range(int min, int max) { return rng.Next(min, max); }
		public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
	}

	public static class Time
	{
		internal static int frames, levelStart;

		/// <summary>
		/// Every frame lasts exactly 0.02 s of game time, however long it really takes; in Unity
		/// deltaTime follows the real frame time outside FixedUpdate.
		/// </summary>
		public static float deltaTime { get { return 0.02f; } }
		public static float time { get { return frames * 0.02f; } }
		public static float timeSinceLevelLoad { get { return (frames - levelStart) * 0.02f; } }
	}

	public struct Touch
	{
		public Vector2 position;
	}

	// Set by the host as the player acts; a key counts as pressed for one frame.
	public static class Input
	{
		public static Vector3 mousePosition;
		public static bool mouseHeld;
		public static Touch[] touches = new Touch[0];
		public static readonly List<string> keysDown = new List<string>();

		public static int touchCount { get { return touches.Length; } }

		public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
		public static bool GetKeyDown(string name) { return keysDown.Contains(name); }
	}

	public static class Screen
	{
		public static int width = 1280, height = 720;
	}

	public class GUIStyleState
	{
		public Color textColor;
	}

	public class GUIStyle
	{
		public int fontSize;
		public TextAnchor alignment;
		public GUIStyleState normal = new GUIStyleState();

		public GUIStyle() { }
		public GUIStyle(string styleName) { }
	}

	// Records the frame's boxes, labels and buttons (as "[caption]") in drawn; a button is pressed when
	// its caption is the host's click.
	public static class GUI
	{
		public static GUISkin skin;
		public static Color color;
		public static readonly List<string> drawn = new List<string>();
		public static string click;

		public static void Box(Rect position, string text) { drawn.Add(text); }
		public static void Label(Rect position, string text, GUIStyle style) { drawn.Add(text); }

		public static bool Button(Rect position, string text, GUIStyle style)
		{
			drawn.Add("[" + text + "]");
			if (text != click)
				return false;
			click = null;
			return true;
		}
	}

	public class LocalUser
	{
		public bool authenticated;

		public void Authenticate(System.Action<bool> callback)
		{
			// Sign-in succeeds at once, within the call; on a real platform it may fail and answer
			// later.
			authenticated = true;
			callback(true);
		}
	}

	// Game services: reports are recorded in reports and answered as sent.
	public static class Social
	{
		public static readonly LocalUser localUser = new LocalUser();
		public static readonly List<string> reports = new List<string>();

		public static void ReportProgress(string achievementID, double progress, System.Action<bool> callback)
		{
			reports.Add(achievementID + " " + progress);
			callback(true);
		}

		public static void ReportScore(long score, string board, System.Action<bool> callback)
		{
			reports.Add(board + " " + score);
			callback(true);
		}

		public static void ShowLeaderboardUI() { reports.Add("leaderboard shown"); }
	}

	public static class PlayerPrefs
	{
		/// <summary>
		/// Values live only in memory and are gone when the program ends; Unity's PlayerPrefs keep
		/// them on disk between runs.
		/// </summary>
		static readonly Dictionary<string, string> values = new Dictionary<string, string>();

		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static int GetInt(string key) { int.TryParse(GetString(key), out int v); return v; }
		public static void SetInt(string key, int value) { values[key] = value.ToString(); }
		public static string GetString(string key) { return values.TryGetValue(key, out var v) ? v : ""; }
		public static void SetString(string key, string value) { values[key] = value; }
		public static void DeleteAll() { values.Clear(); }
	}

	public static class Resources
	{
		static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

		// Registers a prefab under a name and keeps it out of the scene.
		public static void Add(string name, GameObject prefab)
		{
			prefab.Leave();
			prefabs[name] = prefab;
		}

		public static Object Load(string name) { return prefabs.TryGetValue(name, out var p) ? p : null; }
	}

	// The player loop. A level is built by the builder registered under its name; LoadLevel takes
	// effect at the start of the next Step, as Unity loads at the end of the frame.
	public static class Application
	{
		static readonly Dictionary<string, System.Action> builders = new Dictionary<string, System.Action>();
		static readonly Dictionary<(System.Type, string), MethodInfo> methods = new Dictionary<(System.Type, string), MethodInfo>();
		static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
		static string pending;

		public static string loadedLevelName { get; private set; }

		public static void Register(string level, System.Action builder) { builders[level] = builder; }
		public static void LoadLevel(string name) { pending = name; }

		// One frame: Start for new scripts, then FixedUpdate, physics, Update and OnGUI.
		public static void Step()
		{
			if (pending != null)
				Load();
			List<MonoBehaviour> fresh;
			while ((fresh = Live().Where(b => !b.started).ToList()).Count > 0)
				foreach (var b in fresh)
				{
					b.started = true;
					Send(b, "Start");
				}
			// Exactly one FixedUpdate per frame; Unity runs as many as the elapsed time calls for,
			// possibly none or several.
			Broadcast("FixedUpdate");
			Physics();
			Broadcast("Update");
			GUI.drawn.Clear();
			// Called once per frame here; Unity calls OnGUI for each GUI event, at least for
			// layout and repaint.
			Broadcast("OnGUI");
			Object.Sweep();
			GUI.click = null;
			Input.keysDown.Clear();
			Time.frames++;
		}

		static void Load()
		{
			foreach (var g in GameObject.scene)
				g.destroyed = true;
			GameObject.scene.Clear();
			touching.Clear();
			loadedLevelName = pending;
			pending = null;
			Time.levelStart = Time.frames;
			if (builders.TryGetValue(loadedLevelName, out var build))
			{
				build();
				foreach (var b in GameObject.scene.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList())
					Send(b, "Awake");
			}
		}

		static List<MonoBehaviour> Live()
		{
			return GameObject.scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => b.enabled).ToList();
		}

		static void Broadcast(string message)
		{
			foreach (var b in Live())
				Send(b, message);
		}

		// Calls a script's message method by name, private or public, while the script lives.
		internal static void Send(Component c, string message, params object[] args)
		{
			var key = (c.GetType(), message);
			if (!methods.TryGetValue(key, out var m))
				methods[key] = m = c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m != null && c)
				m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null);
		}

		// Moves the bodies, then tells both sides of each pair of circles that started to overlap.
		static void Physics()
		{
			var live = GameObject.scene.Where(g => g.activeInHierarchy).ToList();
			foreach (var body in live.Select(g => g.rigidbody2D).Where(b => b).ToList())
				body.Move();
			var circles = live.SelectMany(g => g.components.OfType<Collider2D>()).ToList();
			for (int i = 0; i < circles.Count; i++)
				for (int j = i + 1; j < circles.Count; j++)
				{
					Collider2D a = circles[i], b = circles[j];
					if (!a || !b || !a.rigidbody2D && !b.rigidbody2D)
						continue;
					// Distance counts z as well, which Unity's 2D physics ignores, and a pair that
					// parts is only forgotten, with no OnTriggerExit2D as Unity would send.
					if ((a.transform.position - b.transform.position).magnitude >= a.radius + b.radius)
						touching.Remove((a, b));
					else if (touching.Add((a, b)))
					{
						foreach (var s in a.gameObject.components.OfType<MonoBehaviour>().ToList())
							Send(s, "OnTriggerEnter2D", b);
						foreach (var s in b.gameObject.components.OfType<MonoBehaviour>().ToList())
							Send(s, "OnTriggerEnter2D", a);
					}
				}
		}
	}
}
