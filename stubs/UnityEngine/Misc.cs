// A stand-in for Unity's small engine classes the game's scripts call: Time, Input, Screen,
// Application, Debug, Gizmos, Camera, GUIText, ParticleEmitter, renderers, materials, shaders,
// meshes and textures (named blank placeholders). Written for this project.
using System;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get { return Engine.time; } }
		public static float deltaTime { get { return Engine.deltaTime; } }
		public static int frameCount { get { return Engine.frameCount; } }
		public static float timeScale { get { return Engine.timeScale; } set { Engine.timeScale = value; } }
	}

	public static class Input
	{
		// the keys and buttons the host can type: w a s d r space escape return mouse0 mouse1
		static string ButtonKey(string buttonName)
		{
			switch (buttonName)
			{
				case "Fire1": return "mouse0";
				case "Fire2": return "mouse1";
				case "Jump": return "space";
			}
			throw new ArgumentException("Input Button " + buttonName + " is not setup.");
		}

		static float Key(string key)
		{
			return Engine.IsHeld(key) ? 1 : 0;
		}

		public static float GetAxisRaw(string axisName)
		{
			switch (axisName)
			{
				case "Horizontal": return Key("d") - Key("a");
				case "Vertical": return Key("w") - Key("s");
				case "Mouse X": return Engine.mouseDelta.x;
				case "Mouse Y": return Engine.mouseDelta.y;
				case "Mouse ScrollWheel": return Engine.wheel;
			}
			throw new ArgumentException("Input Axis " + axisName + " is not setup.");
		}

		/// <summary>
		/// Returns the raw value with no smoothing, whereas Unity smooths keyboard axes by the
		/// input settings' sensitivity and gravity.
		/// </summary>
		public static float GetAxis(string axisName)
		{
			return GetAxisRaw(axisName);
		}

		public static bool GetButton(string buttonName) { return Engine.IsHeld(ButtonKey(buttonName)); }
		public static bool GetButtonDown(string buttonName) { return Engine.down.Contains(ButtonKey(buttonName)); }
		public static bool GetKey(string name) { return Engine.IsHeld(name); }
		public static bool GetKeyDown(string name) { return Engine.down.Contains(name); }

		/// <summary>
		/// Always the centre of the fixed 1280 by 1024 screen, which is (640, 512, 0), not where
		/// the pointer is as in Unity.
		/// </summary>
		public static Vector3 mousePosition { get { return new Vector3(Screen.width / 2, Screen.height / 2, 0); } }

		internal static KeyCode ToKeyCode(string key)
		{
			switch (key)
			{
				case "return": return KeyCode.Return;
				case "escape": return KeyCode.Escape;
				case "space": return KeyCode.Space;
				case "r": return KeyCode.R;
				case "mouse0": return KeyCode.Mouse0;
				case "mouse1": return KeyCode.Mouse1;
			}
			return KeyCode.None;
		}
	}

	public static class Screen
	{
		/// <summary>
		/// These sizes are fixed here, while Unity reports the real screen or window size.
		/// </summary>
		public static int width { get { return 1280; } }
		public static int height { get { return 1024; } }
		public static bool lockCursor { get; set; }
		public static bool showCursor { get; set; }
	}

	public static class Application
	{
		public static bool isEditor { get { return false; } }
		public static string loadedLevelName { get { return Engine.loadedLevel; } }
		public static void LoadLevel(string name) { Engine.LoadLevel(name); }
		public static void Quit() { Engine.QuitRequested = true; }
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Engine.Output("log: " + message);
		}
	}

	public static class Gizmos
	{
		public static void DrawRay(Vector3 from, Vector3 direction) { }
	}

	public class Camera : Behaviour
	{
		public Color backgroundColor = Color.black;

		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.SceneObjects())
				{
					if (!go.active || go.tag != "MainCamera") continue;
					Camera cam = go.camera;
					if (cam && cam.enabled) return cam;
				}
				return null;
			}
		}
	}

	public class GUIText : Behaviour
	{
		public string text = "";
		public Vector2 pixelOffset;
	}

	public class ParticleEmitter : Component
	{
		// how many particles it was asked to emit
		public int particleCount;

		public void Emit() { Emit(10); }
		public void Emit(int count) { particleCount += count; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		bool instanced;

		// like Unity, the first use gives this renderer its own copy of the shared material
		public Material material
		{
			get
			{
				if (!instanced)
				{
					sharedMaterial = sharedMaterial ? new Material(sharedMaterial) : new Material(Shader.Find("Diffuse"));
					instanced = true;
				}
				return sharedMaterial;
			}
			set { sharedMaterial = value; instanced = true; }
		}

		internal override void OnCloned()
		{
			instanced = false;
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
		public Shader shader;

		public Material(Shader shader)
		{
			this.shader = shader;
			name = shader ? shader.name : "";
		}

		public Material(Material source)
		{
			name = source.name;
			color = source.color;
			mainTexture = source.mainTexture;
			shader = source.shader;
		}
	}

	public class Shader : Object
	{
		/// <summary>
		/// Any name gives a new shader here, whereas Unity returns null for a shader it cannot
		/// find.
		/// </summary>
		public static Shader Find(string name)
		{
			Shader shader = new Shader();
			shader.name = name;
			return shader;
		}
	}

	public class Mesh : Object { }

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}
}
