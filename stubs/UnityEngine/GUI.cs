// A stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUISkin, GUIStyle, GUIContent, Event)
// and Graphics.DrawTexture, written for this project. Nothing is rendered: the Repaint pass records
// what was drawn as the frame's screen, and the host's clicks, slider moves and typed text are
// answered by the control they name.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public enum EventType { MouseDown = 0, MouseUp = 1, KeyDown = 4, KeyUp = 5, Repaint = 7, Layout = 8 }

	public enum KeyCode { None = 0, Return = 13, Escape = 27, Space = 32, R = 114, Mouse0 = 323, Mouse1 = 324 }

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class Event
	{
		public EventType type;
		public KeyCode keyCode;
		public static Event current;
	}

	public class GUIContent
	{
		public string text = "";
		public string tooltip = "";
		public Texture image;

		public GUIContent(string text) { this.text = text; }
		public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }
		public GUIContent(Texture image) { this.image = image; }
	}

	public class GUIStyleState
	{
		public Color textColor = Color.white;
	}

	public class GUIStyle
	{
		public TextAnchor alignment;
		public float lineHeight = 24;
		public GUIStyleState normal = new GUIStyleState();

		// text measured at a fixed 12 pixels a character
		public Vector2 CalcSize(GUIContent content)
		{
			string[] lines = (content.text ?? "").Split('\n');
			int longest = 0;
			foreach (string line in lines) longest = Math.Max(longest, line.Length);
			return new Vector2(12 * longest, lineHeight * lines.Length);
		}

		public Vector2 CalcScreenSize(Vector2 contentSize)
		{
			return contentSize;
		}
	}

	public class GUISkin : Object
	{
		readonly Dictionary<string, GUIStyle> styles = new Dictionary<string, GUIStyle>(StringComparer.OrdinalIgnoreCase);

		public GUIStyle GetStyle(string styleName)
		{
			GUIStyle style;
			if (!styles.TryGetValue(styleName, out style)) styles[styleName] = style = new GUIStyle();
			return style;
		}
	}

	public sealed class GUILayoutOption { }

	public static class GUI
	{
		public delegate void WindowFunction(int id);

		static GUISkin currentSkin;
		static readonly GUISkin defaultSkin = new GUISkin();
		public static Color color = Color.white;
		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static string tooltip = "";

		public static GUISkin skin
		{
			get { return currentSkin ? currentSkin : defaultSkin; }
			set { currentSkin = value; }
		}

		// what the host asked for, answered at the next GUI pass
		static string pendingClick, queuedClick, armedClick, hover, pendingText, focused, nextName;
		static readonly Dictionary<int, float> pendingSliders = new Dictionary<int, float>();
		static int sliderCount;
		static List<string> record;
		static int depth;
		static Vector2 origin;
		internal static List<string> lastScreen = new List<string>();

		internal static void ResetInput()
		{
			pendingClick = queuedClick = armedClick = hover = pendingText = focused = nextName = null;
			pendingSliders.Clear();
			lastScreen = new List<string>();
		}

		// the pointer comes to rest on the control for a frame, then clicks
		internal static void Click(string caption) { queuedClick = caption; }
		internal static void Slider(int n, float value) { pendingSliders[n] = value; }
		internal static void Type(string text) { pendingText = text; }

		static bool Acting { get { return Event.current.type == EventType.MouseUp; } }

		internal static void Frame(List<MonoBehaviour> guis)
		{
			pendingClick = armedClick;
			armedClick = queuedClick;
			if (queuedClick != null) hover = queuedClick;
			queuedClick = null;
			Pass(EventType.Layout, KeyCode.None, guis);
			if (pendingClick != null || pendingSliders.Count > 0 || pendingText != null)
			{
				Pass(EventType.MouseUp, KeyCode.None, guis);
				if (pendingClick != null) Engine.Output("note: nothing on screen is captioned \"" + pendingClick + "\"");
				foreach (int n in pendingSliders.Keys) Engine.Output("note: there is no slider " + n);
				if (pendingText != null) Engine.Output("note: no text field has the focus");
				pendingClick = pendingText = null;
				pendingSliders.Clear();
			}
			foreach (string key in Engine.down) Pass(EventType.KeyDown, Input.ToKeyCode(key), guis);
			foreach (string key in Engine.up) Pass(EventType.KeyUp, Input.ToKeyCode(key), guis);
			record = new List<string>();
			Pass(EventType.Repaint, KeyCode.None, guis);
			foreach (GameObject go in Engine.SceneObjects())
			{
				GUIText text = go.active ? go.guiText : null;
				if (text && text.enabled) record.Add("guitext " + Quote(text.text));
			}
			lastScreen = record;
			record = null;
		}

		static void Pass(EventType type, KeyCode key, List<MonoBehaviour> guis)
		{
			Event.current = new Event();
			Event.current.type = type;
			Event.current.keyCode = key;
			sliderCount = 0;
			foreach (MonoBehaviour b in guis)
			{
				if (!b || !b.enabled || !b.gameObject.active) continue;
				matrix = Matrix4x4.identity;
				color = Color.white;
				currentSkin = null;
				tooltip = "";
				depth = 0;
				origin = Vector2.zero;
				Engine.Invoke(b, "OnGUI", null);
			}
		}

		static string Quote(string text)
		{
			return "\"" + (text ?? "").Replace("\n", "\\n") + "\"";
		}

		static string Alpha(float a)
		{
			return a < 1 ? " (alpha " + a.ToString("0.00", CultureInfo.InvariantCulture) + ")" : "";
		}

		internal static void Record(string line)
		{
			if (record != null) record.Add(new string(' ', 2 * depth) + line);
		}

		internal static void RecordText(string kind, string text)
		{
			Record(kind + " " + Quote(text) + Alpha(color.a));
		}

		internal static Rect ToScreen(Rect r)
		{
			Vector3 a = matrix.MultiplyPoint3x4(new Vector3(r.x + origin.x, r.y + origin.y, 0));
			Vector3 b = matrix.MultiplyPoint3x4(new Vector3(r.x + origin.x + r.width, r.y + origin.y + r.height, 0));
			return new Rect(a.x, a.y, b.x - a.x, b.y - a.y);
		}

		internal static void Hovered(GUIContent content)
		{
			if (content.text == hover && !string.IsNullOrEmpty(content.tooltip)) tooltip = content.tooltip;
		}

		internal static bool Clicked(string caption)
		{
			if (!Acting || pendingClick == null || caption != pendingClick) return false;
			pendingClick = null;
			return true;
		}

		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
		{
			return Window(id, clientRect, func, text, skin.GetStyle("window"));
		}

		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style)
		{
			Record("window " + Quote(text));
			Vector2 savedOrigin = origin;
			origin += new Vector2(clientRect.x, clientRect.y);
			depth++;
			func(id);
			depth--;
			origin = savedOrigin;
			return clientRect;
		}

		/// <summary>
		/// Empty here: windows keep no stacking order, since GUI.Window runs each window's function
		/// inline as it is met; Unity moves the named window in front of the others.
		/// </summary>
		public static void BringWindowToFront(int windowID) { }

		public static void Label(Rect position, string text)
		{
			RecordText("label", text);
		}

		public static void Label(Rect position, string text, GUIStyle style)
		{
			RecordText("label", text);
		}

		public static void Label(Rect position, Texture image)
		{
			Graphics.RecordTexture(ToScreen(position), image, new Rect(0, 0, 1, 1), color.a);
		}

		/// <summary>
		/// The rectangle is ignored: the button is recorded and matched only by its caption, and
		/// because Clicked clears the pending click on the first match, only the first button with
		/// that caption drawn in the pass answers. Unity tells buttons apart by where they are.
		/// </summary>
		public static bool Button(Rect position, GUIContent content)
		{
			return GUILayout.Button(content);
		}

		public static void SetNextControlName(string name)
		{
			nextName = name;
		}

		public static void FocusControl(string name)
		{
			focused = name;
		}

		public static string TextField(Rect position, string text, int maxLength)
		{
			string name = nextName;
			nextName = null;
			if (Acting && pendingText != null && name != null && name == focused)
			{
				text = pendingText.Length > maxLength ? pendingText.Substring(0, maxLength) : pendingText;
				pendingText = null;
			}
			Record("textfield " + Quote(text) + (name != null && name == focused ? " (focused)" : ""));
			return text;
		}

		/// <summary>
		/// The scroll position comes back unchanged, as nothing here can scroll; in Unity the
		/// returned value carries the user's scrolling. Only the y offset is recorded, rounded to
		/// whole pixels.
		/// </summary>
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
		{
			Record("scrollview at " + scrollPosition.y.ToString("0", CultureInfo.InvariantCulture));
			depth++;
			return scrollPosition;
		}

		public static void EndScrollView()
		{
			depth--;
		}

		internal static float HorizontalSlider(float value, float leftValue, float rightValue)
		{
			sliderCount++;
			float wanted;
			if (Acting && pendingSliders.TryGetValue(sliderCount, out wanted))
			{
				value = Mathf.Clamp(wanted, Math.Min(leftValue, rightValue), Math.Max(leftValue, rightValue));
				pendingSliders.Remove(sliderCount);
			}
			Record("slider " + sliderCount + " = " + value.ToString("0.00", CultureInfo.InvariantCulture) + " (" + leftValue.ToString("0.00", CultureInfo.InvariantCulture) + " to " + rightValue.ToString("0.00", CultureInfo.InvariantCulture) + ")");
			return value;
		}
	}

	public static class GUILayout
	{
		/// <summary>
		/// The layout groups, spaces and Width options do nothing here: no layout is computed and
		/// controls are only recorded in call order, where Unity's GUILayout places each control by
		/// them.
		/// </summary>
		public static void BeginVertical() { }
		public static void EndVertical() { }
		public static void BeginHorizontal() { }
		public static void EndHorizontal() { }
		public static void FlexibleSpace() { }
		public static void Space(float pixels) { }

		public static GUILayoutOption Width(float width)
		{
			return new GUILayoutOption();
		}

		public static void Label(string text, GUIStyle style)
		{
			GUI.RecordText("label", text);
		}

		public static bool Button(GUIContent content)
		{
			GUI.Hovered(content);
			GUI.RecordText("button", content.text);
			return GUI.Clicked(content.text);
		}

		public static bool Toggle(bool value, string text)
		{
			if (GUI.Clicked(text)) value = !value;
			GUI.Record("toggle [" + (value ? "x" : " ") + "] \"" + text + "\"");
			return value;
		}

		/// <summary>
		/// The layout options are ignored. Sliders are told apart only by their order in the pass,
		/// counting from 1, which is the number the host's Slider call names.
		/// </summary>
		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
		{
			return GUI.HorizontalSlider(value, leftValue, rightValue);
		}
	}

	public static class Graphics
	{
		public static void DrawTexture(Rect screenRect, Texture texture, Rect sourceRect, int leftBorder, int rightBorder, int topBorder, int bottomBorder)
		{
			DrawTexture(screenRect, texture, sourceRect, leftBorder, rightBorder, topBorder, bottomBorder, new Color(0.5f, 0.5f, 0.5f, 1), null);
		}

		public static void DrawTexture(Rect screenRect, Texture texture, Rect sourceRect, int leftBorder, int rightBorder, int topBorder, int bottomBorder, Color color)
		{
			DrawTexture(screenRect, texture, sourceRect, leftBorder, rightBorder, topBorder, bottomBorder, color, null);
		}

		public static void DrawTexture(Rect screenRect, Texture texture, Rect sourceRect, int leftBorder, int rightBorder, int topBorder, int bottomBorder, Color color, Material mat)
		{
			RecordTexture(GUI.ToScreen(screenRect), texture, sourceRect, color.a * GUI.color.a);
		}

		// the texture, the part of it (in pixels of a 1024 atlas, v from the top) and where it lands
		internal static void RecordTexture(Rect screen, Texture texture, Rect uv, float alpha)
		{
			CultureInfo c = CultureInfo.InvariantCulture;
			string part = uv.x == 0 && uv.y == 0 && uv.width == 1 && uv.height == 1 ? "" : string.Format(c, "[{0:0},{1:0} {2:0}x{3:0}] ", Math.Min(uv.x, uv.x + uv.width) * 1024, (1 - Math.Max(uv.y, uv.y + uv.height)) * 1024, Math.Abs(uv.width) * 1024, Math.Abs(uv.height) * 1024);
			GUI.Record(string.Format(c, "texture {0} {1}at ({2:0},{3:0} {4:0}x{5:0}){6}", texture ? texture.name : "none", part, screen.x, screen.y, screen.width, screen.height, alpha < 1 ? " (alpha " + alpha.ToString("0.00", c) + ")" : ""));
		}
	}
}
