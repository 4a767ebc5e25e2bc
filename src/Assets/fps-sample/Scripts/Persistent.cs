/*
 * Game-wide singleton, created from a prefab by Bootstrap and kept across scenes. It holds static
 * defaults, difficulty and menu-start values, and the player Settings stored in PlayerPrefs. It
 * also draws a software mouse cursor and corner vignettes. Awake checks the required textures,
 * registers the instance, loads settings (which pushes the volumes to the audio system) and
 * unlocks the cursor. The Drawer is only built in Start, so DrawVignette needs Start to have run
 * first.
 */
using System;
using UnityEngine;

[System.Serializable]
public class Persistent : MonoBehaviour {
	public static float fadeInMusic = 1.0f;

	public Texture overlayTexture;
	public Texture hudTexture;
	public Color overlayColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);

	private static Persistent instance;

	public Settings settings = new Settings();
	public Vector2 mouseSize = new Vector2(70, 66);

	private Drawer drawer;

	public static float magicScale = 1024.0f;

	public static Vector2 digitSize = new Vector2(35, 35);
	public static float digitSpacingFudge = 12;

	public static float sfxVolumeDefault = 0.5f;
	public static float musicVolumeDefault = 0.5f;
	public static int qualityIndexDefault = 3;

	public static float mouseSensXDefault = 0.65f;
	public static float mouseSensYDefault = 0.65f;
	public static bool mouseInvertedYDefault = false;

	public static int DIFF_BOOTCAMP = 0;
	public static int DIFF_EASY 	 = 1;
	public static int DIFF_MEDIUM 	 = 2;
	public static int DIFF_HARD 	 = 3;
	public static int DIFF_VETERAN	 = 4;

	public static int difficulty = DIFF_MEDIUM;

	public static int MENUSTART_INTRO	 = 0;
	public static int MENUSTART_MAINMENU	 = 1;
	public static int MENUSTART_DIFFMENU	 = 2;

	public static int ingameMenu = MENUSTART_INTRO;

	public static void Bootstrap(GameObject go) {
		// Once an instance exists, further calls do nothing.
		if(instance) return;

		Debug.Log("Bootstrapping...");
		//Instantiate persistent
		Instantiate(go);
		//Make sure it's ok
		if(!instance) throw new Exception("Couldn't bootstrap the persistent script");
	}

	public void Awake() {
		// A second copy throws instead of replacing the registered one.
		if(instance) throw new Exception("singleton!");
		if(!overlayTexture) throw new Exception("Please assign overlayTexture");
		if(!hudTexture) throw new Exception("Please assign hudTexture");

		instance = this;
		DontDestroyOnLoad(this);
		LoadSettings();

		SetLockCursor(false);
	}

	public static Persistent GetInstance() {
		return instance;
	}

	public void Start() {
		drawer = new Drawer(hudTexture);
	}

	/// <summary>
	/// Region of the cursor sprite on overlayTexture; its 70x66 size matches mouseSize.
	/// </summary>
	private static Rect mouseUVRect = Utils.UVRect1024(new Rect(588, 823, 70, 66));
	private static Rect vignetteRect = new Rect(36, 397, 252, 252);

	public void RenderMouseCursor() {
		GUI.matrix = Matrix4x4.identity;
		// The window follows the mouse. Y is flipped because Input measures from the bottom of the
		// screen and GUI from the top.
		GUI.Window (-1, new Rect(Input.mousePosition.x, Screen.height - Input.mousePosition.y, mouseSize.x, mouseSize.y), windowId => DoRenderCursor(), "", GUI.skin.GetStyle("windowmain")); 
		GUI.BringWindowToFront(-1);
	}

	public void DoRenderCursor() {
		GUI.matrix = Matrix4x4.identity;
		Graphics.DrawTexture(new Rect(0, 0, mouseSize.x, mouseSize.y), overlayTexture, mouseUVRect, 0, 0, 0, 0, overlayColor);
	}

	public void DrawVignette() {
		Vector2 screenSize = new Vector2(Screen.width, Screen.height);
		drawer.SetCursor(Vector2.zero);
		// The same sprite is drawn once in each corner, anchored by the alignment and mirrored by
		// the flip flags so every copy faces its own corner.
		drawer.Draw(vignetteRect, Drawer.ALIGN_TOPLEFT, Drawer.FLIP_X);
		drawer.SetCursor(new Vector2(screenSize.x, 0));
		drawer.Draw(vignetteRect, Drawer.ALIGN_TOPRIGHT);
		drawer.SetCursor(new Vector2(0, screenSize.y));
		drawer.Draw(vignetteRect, Drawer.ALIGN_BOTTOMLEFT, Drawer.FLIP_X | Drawer.FLIP_Y);
		drawer.SetCursor(new Vector2(screenSize.x, screenSize.y));
		drawer.Draw(vignetteRect, Drawer.ALIGN_BOTTOMRIGHT, Drawer.FLIP_Y);
	}

	public void SaveSettings() {
		PlayerPrefs.SetFloat("sfxVolume", settings.sfxVolume);
		PlayerPrefs.SetFloat("musicVolume", settings.musicVolume);
		PlayerPrefs.SetFloat("mouseSensX", settings.mouseSensX);
		PlayerPrefs.SetFloat("mouseSensY", settings.mouseSensY);
		// PlayerPrefs has no bool type, so the flag is stored as 1 or 0.
		PlayerPrefs.SetInt("mouseInvertedY", settings.mouseInvertedY ? 1 : 0);
	}

	public void LoadSettings() {
		settings.sfxVolume = PlayerPrefs.GetFloat("sfxVolume", sfxVolumeDefault);
		settings.musicVolume = PlayerPrefs.GetFloat("musicVolume", musicVolumeDefault);
		settings.mouseSensX = PlayerPrefs.GetFloat("mouseSensX", mouseSensXDefault);
		settings.mouseSensY = PlayerPrefs.GetFloat("mouseSensY", mouseSensYDefault);
		// Only a stored value of exactly 1 reads as true.
		settings.mouseInvertedY = PlayerPrefs.GetInt("mouseInvertedY", mouseInvertedYDefault ? 1 : 0) == 1;

		// ValidateSFXVolume calls ValidateMusicVolume too, so the music volume is pushed twice.
		settings.ValidateMusicVolume();
		settings.ValidateSFXVolume();
	}

	public static void SetLockCursor(bool toggle) {
		Screen.lockCursor = toggle;
		// Reading the value back after setting it shows whether the change was refused.
		if(Screen.lockCursor == !toggle) {
			Debug.Log("failed: "+(toggle?"Lock":"Unlock"));
		}
		// Outside the editor the system cursor stays hidden in every case; RenderMouseCursor draws
		// a replacement.
		if(!Application.isEditor) Screen.showCursor = false;
	}

	public static TotalScore totalScore;
}
