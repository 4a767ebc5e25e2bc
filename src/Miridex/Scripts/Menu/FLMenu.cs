/*
 * Runs the game's menu screens with Unity's immediate-mode GUI. A MenuState value decides which
 * window OnGUI draws and which per-frame logic Update runs, and the button handlers change that
 * value, mostly through SelectMenu, which also plays a sound. Awake checks the required assets,
 * decides from the scene name whether this is the standalone "Menu" scene or an in-game pause
 * overlay, and picks the starting screen from Persistent.ingameMenu. Bootcamp loads "Game" at
 * once; any other difficulty first shows three story images, each advancing on a timer or on
 * Fire1, and then a coroutine loads "Game". Windows are laid out in a virtual space 1024 units
 * tall and scaled to the real screen height through GUI.matrix.
 */
using System;
using System.Collections;
using UnityEngine;
/// <summary>
/// OnGUI casts the value to int as the GUI window id, so each state gets its own window.
/// </summary>
public enum MenuState { MainMenu, Help, Options, Credits, Highscore, Difficulty, IngameMenu, Story, Intro };
[Serializable]
public class FLMenu : MonoBehaviour
{
	/// <summary>
	/// Set in Awake from the scene name. It decides where Back buttons return to and whether the
	/// wobble and the vignette apply.
	/// </summary>
	private bool isMainMenu = false;
	public GUISkin guiSkin;
	public GameObject persistentPrefab;
	public Texture menuTexture;
	public Texture storyTexture1;
	public Texture storyTexture2;
	public Texture storyTexture3;
	public Texture loadingTexture;
	/// <summary>
	/// Built in Awake from the three story fields. storyIndex 0 to 2 selects a page, and any higher
	/// value shows the loading screen instead.
	/// </summary>
	private Texture[] storyTextures;
	private int storyIndex = 0;
	/// <summary>
	/// Seconds spent on the current intro or story page. Intro treats exactly zero as its first
	/// frame and starts the voice clip then.
	/// </summary>
	private float storyTimer = 0;
	/// <summary>
	/// Windows are sized for this height, so the GUI scale is Screen.height / 1024. A
	/// 768-pixel-tall screen gives 0.75.
	/// </summary>
	private static float virtualHeight = 1024f;
	public float storyTime = 5f;
	/// <summary>
	/// Update leaves the intro once this many seconds pass, and ShowIntro fades the logo in over
	/// the same span.
	/// </summary>
	private float logoTime = 5f;
	/// <summary>
	/// Width and height are the window size, and x is used as the gap from the right edge of the
	/// screen, so this window is right-aligned.
	/// </summary>
	public Rect mainMenuRect = new Rect(60, 60, 160, 256);
	public int mainMenuSpacer = 10;
	public Vector2 ingameMenuSize = new Vector2(430, 370);
	public int ingameMenuSpacer = 10;
	public Vector2 optionsMenuSize = new Vector2(310, 380);
	public int optionsMenuSpacer;
	public int optionsMenuSliderWidth = 128;
	public Vector2 difficultyMenuSize = new Vector2(310, 380);
	public float difficultyMenuSpacer = 10;
	private Vector2 introLogoSize = new Vector2(489, 140);
	public MenuState menuState = MenuState.MainMenu;
	public Transform wobbleTransform;
	public float wobbleMouseMultiplier = 10f;
	public float wobbleMouseMargin = 10f;
	public float wobbleMouseDecay = 1f;
	public float wobbleTimeMultiplier = 1f;
	public float wobbleTimeAmplitude = 5f;
	/// <summary>
	/// x builds up from vertical mouse movement, clamped and decaying over time. y is a sine of
	/// time. Both become Euler angles in degrees.
	/// </summary>
	private Vector2 wobbleVector = Vector2.zero;
	/// <summary>
	/// Base rotation captured in Awake. Each frame's wobble is applied on top of it, so the offsets
	/// never add up over frames.
	/// </summary>
	private Quaternion wobbleRotation;
	private GameObject menuBackground;
	/// <summary>
	/// Tooltip seen on the last repaint. Comparing against it plays the hover sound once when the
	/// pointer reaches a new button.
	/// </summary>
	private string lastToolTip = string.Empty;
	public Vector2 creditsMenuSize = new Vector2(1000, 800);
	/// <summary>
	/// Only DoCreditsMenu writes this value and nothing here resets it, so reopening the credits
	/// continues from where they were left.
	/// </summary>
	public Vector2 creditsScrollPosition = Vector2.zero;
	public float creditsScrollSpeed = 4;
	public Rect creditsMenuScrollViewRect = new Rect(20, 20, 960, 680);
	public Rect creditsMenuScrollViewInsideRect = new Rect(0, 0, 960, 2000);
	public Rect creditsMenuLabelRect = new Rect(0, 0, 960, 2000);
	public Rect creditsMenuButtonRect = new Rect(760, 720, 200, 40);
	public Vector2 helpMenuSize = new Vector2(1000, 800);
	public Rect helpMenuLabelRect = new Rect(40, 0, 920, 800);
	public Rect helpMenuButtonRect = new Rect(760, 720, 200, 20);
	public Texture helpTextureControls;
	public Texture helpTextureGameplay;
	/// <summary>
	/// 0 shows the controls page and 1 the gameplay page. Reaching 2 closes help. The HELP buttons
	/// reset it to 0.
	/// </summary>
	private int helpMenuIndex = 0;
	public Vector2 highscoreMenuSize = new Vector2(1000, 800);
	public HighscoreTable highscoreTable;
	/// <summary>
	/// x is the top of the highscore header. y scales the header's UV size, taken in 1024-unit
	/// texels.
	/// </summary>
	public Vector2 highscorePlacer = new Vector2(-44, 1.25f);
	/// <summary>
	/// x is the left edge of the name column, y the border between the name and score columns, and
	/// z the right edge of the score column.
	/// </summary>
	public Vector3 highscoreTableSpacing = new Vector3(45, 570, 988);
	public float spacer2 = 10;
	public int highscoreMaxNameLength = 16;
	public Color overlayColor = new Color(.5f, .5f, .5f, .5f);
	public Texture overlayTexture;
	public Rect backButtonRect = new Rect(810, 600, 170, 32);
	/// <summary>
	/// Each entry is a button label and a boxed difficulty value. DoDifficultyMenu casts [0] to
	/// string and [1] to int, so entries must keep that shape.
	/// </summary>
	private static object[][] difficulties = new object[][]
	{
		new object[] { "BOOTCAMP", Persistent.DIFF_BOOTCAMP },
		new object[] { "EASY", Persistent.DIFF_EASY },
		new object[] { "MEDIUM", Persistent.DIFF_MEDIUM },
		new object[] { "HARD", Persistent.DIFF_HARD },
		new object[] { "VETERAN", Persistent.DIFF_VETERAN }
	};
	public void Awake()
	{
		isMainMenu = Application.loadedLevelName == "Menu";
		// The wobble target is required only in the "Menu" scene. The other checks below apply in
		// every scene.
		if (isMainMenu && !wobbleTransform)
		{
			throw new Exception("Please assign wobbleTransform");
		}
		// A throw here ends Awake early, so the later setup, including Persistent.Bootstrap and
		// the choice of starting state, does not run.
		if (!overlayTexture)
		{
			throw new Exception("Please assign overlayTexture");
		}
		if (!menuTexture)
		{
			throw new Exception("Please assign menuTexture");
		}
		if (!persistentPrefab)
		{
			throw new Exception("Please assign persistentPrefab");
		}
		if (!storyTexture1)
		{
			throw new Exception("Please assign storyTexture1");
		}
		if (!storyTexture2)
		{
			throw new Exception("Please assign storyTexture2");
		}
		if (!storyTexture3)
		{
			throw new Exception("Please assign storyTexture3");
		}
		if (!loadingTexture)
		{
			throw new Exception("Please assign loadingTexture");
		}
		if (!helpTextureControls)
		{
			throw new Exception("Please assign helpTextureControls");
		}
		if (!helpTextureGameplay)
		{
			throw new Exception("Please assign helpTextureGameplay");
		}
		storyTextures = new Texture[3] { storyTexture1, storyTexture2, storyTexture3 };
		if (isMainMenu)
		{
			// Captured before Update applies any wobble.
			wobbleRotation = wobbleTransform.rotation;
		}
		// Called before SetMode, and before Start and OnGUI, both of which go through
		// Persistent.GetInstance().
		Persistent.Bootstrap(persistentPrefab);
		// If the object is not found, menuBackground stays null and SetMode passes null on to
		// Utils.SetEnabled.
		GameObject menuObject = GameObject.Find("/MenuPrefab/Menu_FBX");
		if (menuObject)
		{
			menuBackground = menuObject;
		}
		if (isMainMenu)
		{
			// A value that matches none of the MENUSTART constants leaves menuState at its
			// inspector value.
			SetMode(Persistent.ingameMenu);
			Sounds.SetPlayerAudio(Camera.main.audio);
			Persistent.SetLockCursor(false);
		}
		else
		{
			// Outside the menu scene, the menu always opens as the pause menu.
			menuState = MenuState.IngameMenu;
		}
		Sounds.InitSounds(Sounds.SOUNDS_MENU);
	}
	/// <summary>
	/// Maps a MENUSTART constant to a screen along with its scene setup. Intro hides the background
	/// and uses black. Main menu and difficulty show the background, use white, put the camera back
	/// under the "Camera" object and start the title music.
	/// </summary>
	private void SetMode(int mode)
	{
		if (mode == Persistent.MENUSTART_MAINMENU)
		{
			menuState = MenuState.MainMenu;
			Utils.SetEnabled(menuBackground, true);
			Camera.main.backgroundColor = Color.white;
			// Re-parenting undoes the detach that SelectMenu(Story) performs.
			Camera.main.transform.parent = GameObject.Find("Camera").transform;
			StartMusic();
		}
		else if (mode == Persistent.MENUSTART_INTRO)
		{
			menuState = MenuState.Intro;
			Utils.SetEnabled(menuBackground, false);
			Camera.main.backgroundColor = Color.black;
		}
		else if (mode == Persistent.MENUSTART_DIFFMENU)
		{
			menuState = MenuState.Difficulty;
			Utils.SetEnabled(menuBackground, true);
			Camera.main.backgroundColor = Color.white;
			Camera.main.transform.parent = GameObject.Find("Camera").transform;
			StartMusic();
		}
	}
	public void Start()
	{
		Persistent.GetInstance().settings.Validate();
	}
	/// <summary>
	/// If no MusicScript instance exists, this only logs a message.
	/// </summary>
	private void StartMusic()
	{
		MusicScript musicScript = MusicScript.GetInstance();
		if (musicScript)
		{
			musicScript.SetMode(MusicMode.TITLE, 0);
		}
		else
		{
			Debug.Log("music is not present!");
		}
	}
	/// <summary>
	/// Waiting one frame lets OnGUI run while storyIndex is past 2, so the loading screen is drawn
	/// before the load begins.
	/// </summary>
	public IEnumerator NextLevelCoroutine()
	{
		yield return null;
		Application.LoadLevel("Game");
	}
	/// <summary>
	/// Only the main menu, intro and story states do per-frame work here. The other screens are
	/// driven entirely from OnGUI.
	/// </summary>
	public void Update()
	{
		switch (menuState)
		{
		case MenuState.MainMenu:
			if (wobbleTransform)
			{
				// With a multiplier of 10, a mouse delta of 0.5 adds 5 degrees, and the total is
				// clamped to plus or minus wobbleMouseMargin.
				wobbleVector.x = Mathf.Clamp((Input.GetAxis("Mouse Y") * wobbleMouseMultiplier) + wobbleVector.x, -wobbleMouseMargin, wobbleMouseMargin);
				// Frame-rate-based decay. With decay 1 at 60 fps, about 98.3% of the tilt remains
				// after each frame, so it eases back toward zero.
				wobbleVector.x *= (1f - (Time.deltaTime * wobbleMouseDecay));
				// Independent of input: a constant sway of plus or minus wobbleTimeAmplitude
				// degrees.
				wobbleVector.y = Mathf.Sin(Time.time * wobbleTimeMultiplier) * wobbleTimeAmplitude;
				Quaternion mouseRotation = Quaternion.Euler(wobbleVector.x, 0, wobbleVector.y);
				// Multiplying on the left applies the wobble around world axes on top of the
				// stored base rotation.
				wobbleTransform.rotation = mouseRotation * wobbleRotation;
			}
			break;
		case MenuState.Intro:
			// storyTimer starts at 0 and grows from the first intro frame, so the clip starts
			// once.
			if (storyTimer == 0)
			{
				Sounds.PlayerPlay("SakariIntro", Sounds.VOLUME_INTRO);
			}
			storyTimer += Time.deltaTime;
			// The Time.time check ignores clicks during the first half second after startup.
			if ((storyTimer > logoTime) || (Input.GetButtonDown("Fire1") && Time.time > .5f))
			{
				SetMode(Persistent.MENUSTART_MAINMENU);
				StartMusic();
			}
			break;
		case MenuState.Story:
			storyTimer += Time.deltaTime;
			// Fire1 skips the current page, and the timer restarts for each page.
			if ((storyTimer > storyTime) || Input.GetButtonDown("Fire1"))
			{
				storyIndex++;
				storyTimer = 0;
				// After the third page storyIndex becomes 3, and ShowStory switches to the loading
				// screen.
				if (storyIndex > 2)
				{
					StartCoroutine(NextLevelCoroutine());
				}
			}
			break;
		}
	}
	/// <summary>
	/// Everything drawn afterwards is scaled first and then offset, so offsets are in screen pixels
	/// while window rects are in virtual units.
	/// </summary>
	private static void SetMatrix(Vector2 offset, Vector2 scale)
	{
		GUI.matrix = Matrix4x4.TRS(new Vector3(offset.x, offset.y, 0), Quaternion.identity, new Vector3(scale.x, scale.y, 1));
	}
	private void UpdateMouseOver()
	{
		// OnGUI runs several events per frame. Checking only Repaint counts each frame once.
		if (Event.current.type == EventType.Repaint && GUI.tooltip != lastToolTip)
		{
			if (GUI.tooltip != string.Empty)
			{
				Sounds.PlayerPlay("MouseOver", Sounds.VOLUME_MENU_MOUSEOVER);
			}
			lastToolTip = GUI.tooltip;
		}
	}
	public void OnGUI()
	{
		GUI.skin = guiSkin;
		if (Event.current.type == EventType.Repaint)
		{
			Persistent.GetInstance().RenderMouseCursor();
			if (isMainMenu)
			{
				Persistent.GetInstance().DrawVignette();
			}
		}
		int windowId = (int)menuState;
		// Both axes use the height-based factor, so windows keep their shape. A 1080-pixel-tall
		// screen gives about 1.055.
		var screenScale = new Vector2(Screen.height / virtualHeight, Screen.height / virtualHeight);
		switch (menuState)
		{
		case MenuState.MainMenu:
			// For a 1024x768 screen the scale is 0.75, so x = 1024 - 0.75*(160+60) = 859 and y =
			// (768 - 0.75*256)/2 = 288.
			SetMatrix(new Vector2(Screen.width - screenScale.x * (mainMenuRect.width + mainMenuRect.x), (Screen.height - screenScale.y * mainMenuRect.height) / 2), screenScale);
			GUI.Window(windowId, new Rect(0, 0, mainMenuRect.width, mainMenuRect.height), id => DoMainMenu(), string.Empty, GUI.skin.GetStyle("windowmain"));
			break;
		case MenuState.Help:
			// Centered: the offset is half of the screen space left over after the scaled window
			// size.
			SetMatrix(new Vector2(.5f * (Screen.width - screenScale.x * helpMenuSize.x), .5f * (Screen.height - screenScale.y * helpMenuSize.y)), screenScale);
			var helpMenuTitle = (helpMenuIndex == 0) ? "CONTROLS" : "GAMEPLAY";
			GUI.Window(windowId, new Rect(0, 0, helpMenuSize.x, helpMenuSize.y), id => DoHelpMenu(), helpMenuTitle, GUI.skin.GetStyle("window"));
			break;
		case MenuState.Options:
			SetMatrix(new Vector2(.5f * (Screen.width - screenScale.x * optionsMenuSize.x), .5f * (Screen.height - screenScale.y * optionsMenuSize.y)), screenScale);
			GUI.Window(windowId, new Rect(0, 0, optionsMenuSize.x, optionsMenuSize.y), id => DoOptionsMenu(), "OPTIONS", GUI.skin.GetStyle("window"));
			break;
		case MenuState.Credits:
			SetMatrix(new Vector2(.5f * (Screen.width - screenScale.x * creditsMenuSize.x), .5f * (Screen.height - screenScale.y * creditsMenuSize.y)), screenScale);
			GUI.Window(windowId, new Rect(0, 0, creditsMenuSize.x, creditsMenuSize.y), id => DoCreditsMenu(), "CREDITS", GUI.skin.GetStyle("window"));
			break;
		case MenuState.Highscore:
			SetMatrix(new Vector2(.5f * (Screen.width - screenScale.x * highscoreMenuSize.x), .5f * (Screen.height - screenScale.y * highscoreMenuSize.y)), screenScale);
			GUI.Window(windowId, new Rect(0, 0, highscoreMenuSize.x, highscoreMenuSize.y), id => DoHighscoreMenu(), string.Empty, GUI.skin.GetStyle("window"));
			break;
		case MenuState.Difficulty:
			SetMatrix(new Vector2(.5f * (Screen.width - screenScale.x * difficultyMenuSize.x), .5f * (Screen.height - screenScale.y * difficultyMenuSize.y)), screenScale);
			GUI.Window(windowId, new Rect(0, 0, difficultyMenuSize.x, difficultyMenuSize.y), id => DoDifficultyMenu(), string.Empty, GUI.skin.GetStyle("window"));
			break;
		case MenuState.IngameMenu:
			SetMatrix(new Vector2(.5f * (Screen.width - screenScale.x * ingameMenuSize.x), .5f * (Screen.height - screenScale.y * ingameMenuSize.y)), screenScale);
			GUI.Window(windowId, new Rect(0, 0, ingameMenuSize.x, ingameMenuSize.y), id => DoIngameMenu(), string.Empty, GUI.skin.GetStyle("window"));
			break;
		case MenuState.Story:
			// Story and intro use Graphics.DrawTexture in screen pixels instead of a scaled
			// window.
			ShowStory();
			break;
		case MenuState.Intro:
			ShowIntro();
			break;
		}
	}
	private static void PlaySelectSound()
	{
		Sounds.PlayerPlay("Select", Sounds.VOLUME_MENU_SELECT);
	}
	/// <summary>
	/// Entering difficulty plays the "StartGame" one-shot, and any other state plays the select
	/// sound. Entering the story also detaches the camera and hides the menu background.
	/// </summary>
	private void SelectMenu(MenuState state)
	{
		menuState = state;
		if (state == MenuState.Difficulty)
		{
			Sounds.PlayerPlayOneShot("StartGame", Sounds.VOLUME_MENU_STARTGAME);
		}
		else
		{
			PlaySelectSound();
		}
		if (state == MenuState.Story)
		{
			Camera.main.transform.parent = null;
			Camera.main.backgroundColor = Color.white;
			Utils.SetEnabled(menuBackground, false);
		}
	}
	/// <summary>
	/// The tooltip is set to the label text so UpdateMouseOver sees a non-empty tooltip on every
	/// button built this way.
	/// </summary>
	private static GUIContent CreateContent(string text)
	{
		return new GUIContent(text, text);
	}
	/// <summary>
	/// Each button sits between BeginX and EndX to center it, and the spacers separate the rows.
	/// </summary>
	public void DoMainMenu()
	{
		GUILayout.BeginVertical();
		BeginX();
		if (GUILayout.Button(CreateContent("START GAME")))
		{
			SelectMenu(MenuState.Difficulty);
		}
		EndX();
		GUILayout.Space(mainMenuSpacer);
		BeginX();
		if (GUILayout.Button(CreateContent("HELP")))
		{
			helpMenuIndex = 0;
			SelectMenu(MenuState.Help);
		}
		EndX();
		GUILayout.Space(mainMenuSpacer);
		BeginX();
		if (GUILayout.Button(CreateContent("OPTIONS")))
		{
			SelectMenu(MenuState.Options);
		}
		EndX();
		GUILayout.Space(mainMenuSpacer);
		BeginX();
		if (GUILayout.Button(CreateContent("CREDITS")))
		{
			SelectMenu(MenuState.Credits);
		}
		EndX();
		GUILayout.Space(mainMenuSpacer);
		BeginX();
		if (GUILayout.Button(CreateContent("HIGHSCORES")))
		{
			SelectMenu(MenuState.Highscore);
		}
		EndX();
		GUILayout.Space(mainMenuSpacer);
		BeginX();
		if (GUILayout.Button(CreateContent("EXIT")))
		{
			Application.Quit();
		}
		EndX();
		GUILayout.EndVertical();
		UpdateMouseOver();
	}
	/// <summary>
	/// Bootcamp goes straight to the game with no story. Every other choice stores the difficulty
	/// and starts the story.
	/// </summary>
	public void DoDifficultyMenu()
	{
		GUILayout.BeginVertical();
		foreach (object[] diff in difficulties)
		{
			BeginX();
			if (GUILayout.Button(CreateContent((string) diff[0])))
			{
				var difficulty = diff[1];
				// diff[1] is boxed, so object.Equals is used to compare values rather than
				// references.
				if (object.Equals(difficulty, Persistent.DIFF_BOOTCAMP))
				{
					Persistent.difficulty = Persistent.DIFF_BOOTCAMP;
					Application.LoadLevel("Game");
				}
				else
				{
					Persistent.difficulty = (int)difficulty;
					SelectMenu(MenuState.Story);
					// Reset because an earlier story could have left storyIndex past 2 and the
					// timer running.
					storyIndex = 0;
					storyTimer = 0;
				}
			}
			EndX();
			GUILayout.Space(difficultyMenuSpacer);
		}
		BeginX();
		if (GUILayout.Button(CreateContent("BACK")))
		{
			SelectMenu((isMainMenu) ? MenuState.MainMenu : MenuState.IngameMenu);
		}
		EndX();
		GUILayout.EndVertical();
		UpdateMouseOver();
	}
	/// <summary>
	/// Flexible space on both sides centers the content. Every BeginX needs a matching EndX.
	/// </summary>
	private static void BeginX()
	{
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
	}
	private static void EndX()
	{
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
	}
	/// <summary>
	/// Sliders write into persistent.settings on every GUI pass, but the settings are saved only
	/// when Back is pressed. Restore Defaults swaps in a new Settings object, which is also saved
	/// only by Back.
	/// </summary>
	public void DoOptionsMenu()
	{
		GUILayout.BeginVertical();
		Persistent persistent = Persistent.GetInstance();
		var settings = persistent.settings;
		var labelStyle = GUI.skin.GetStyle("Label");
		// This changes the skin's shared Label style, so the alignment carries over to later
		// labels. DoCreditsMenu and DrawText set their own alignment.
		labelStyle.alignment = TextAnchor.MiddleCenter;
		var layoutWidth = GUILayout.Width(optionsMenuSliderWidth);
		GUILayout.Label("SFX Volume", labelStyle);
		BeginX();
		var lastSfxVolume = settings.sfxVolume;
		// The SFX slider's floor is 0.01, while music can reach 0.
		settings.sfxVolume = GUILayout.HorizontalSlider(settings.sfxVolume, .01f, 1f, layoutWidth);
		// Validation runs only when the value changed, not on every GUI pass.
		if (lastSfxVolume != settings.sfxVolume)
		{
			settings.ValidateSFXVolume();
		}
		EndX();
		GUILayout.Space(optionsMenuSpacer);
		GUILayout.Label("Music Volume", labelStyle);
		BeginX();
		var newMusicVolume = GUILayout.HorizontalSlider(settings.musicVolume, 0f, 1f, layoutWidth);
		if (newMusicVolume != settings.musicVolume)
		{
			settings.musicVolume = newMusicVolume;
			settings.ValidateMusicVolume();
		}
		EndX();
		GUILayout.Space(optionsMenuSpacer);
		GUILayout.Label("Horizontal Mouse Sensitivity", labelStyle);
		BeginX();
		// Both sensitivity sliders are limited to 0.3 to 1.
		settings.mouseSensX = GUILayout.HorizontalSlider(settings.mouseSensX, .3f, 1f, layoutWidth);
		EndX();
		GUILayout.Space(optionsMenuSpacer);
		GUILayout.Label("Vertical Mouse Sensitivity", labelStyle);
		BeginX();
		settings.mouseSensY = GUILayout.HorizontalSlider(settings.mouseSensY, .3f, 1f, layoutWidth);
		EndX();
		BeginX();
		bool isInvertedY = settings.mouseInvertedY;
		settings.mouseInvertedY = GUILayout.Toggle(settings.mouseInvertedY, "Invert Vertical Mouse Movement");
		// The sound plays only when the toggle flips.
		if (isInvertedY != settings.mouseInvertedY)
		{
			PlaySelectSound();
		}
		EndX();
		GUILayout.Space(optionsMenuSpacer);
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		if (GUILayout.Button(CreateContent("Restore Defaults")))
		{
			PlaySelectSound();
			persistent.settings = new Settings();
		}
		if (GUILayout.Button(CreateContent("Back")))
		{
			SelectMenu((isMainMenu) ? MenuState.MainMenu : MenuState.IngameMenu);
			// Saving after SelectMenu keeps the restored or edited object that is now in
			// persistent.settings.
			persistent.SaveSettings();
		}
		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
		UpdateMouseOver();
	}
	/// <summary>
	/// The label's text starts with blank lines inside a tall content rect, so it appears from
	/// below as the view scrolls down.
	/// </summary>
	public void DoCreditsMenu()
	{
		var labelStyle = GUI.skin.GetStyle("Label");
		labelStyle.alignment = TextAnchor.UpperCenter;
		creditsScrollPosition = GUI.BeginScrollView(creditsMenuScrollViewRect, creditsScrollPosition, creditsMenuScrollViewInsideRect);
		GUI.Label(creditsMenuLabelRect, "\n\n\n\n\n\n\n\n\n\n\nThank you for playing our game\n\nProgramming\nAlex Morgan\n\nArtwork/Animation\nJamie Carter\n\nGameplay/Level Design\nRobin Hayes\n\nMarketing/Management\nTaylor Brooks\n\nMusic/SoundFX\nCasey Reed\n\nSpecial Thanks to:\nJordan Morgan\nTon Roosendaal\nCampbell Barton\n\nOur family and friends who have supported us\n\nThe Blender Foundation\nwww.blender.org\n\n\nWe care about your opinion!\n Post your thoughts about the game on www.game-studio.example ");
		GUI.EndScrollView();
		// Grows by deltaTime times creditsScrollSpeed on each call of this method.
		creditsScrollPosition.y += Time.deltaTime * creditsScrollSpeed;
		if (GUI.Button(creditsMenuButtonRect, CreateContent("Back")))
		{
			SelectMenu((isMainMenu) ? MenuState.MainMenu : MenuState.IngameMenu);
		}
		UpdateMouseOver();
	}
	/// <summary>
	/// Next goes to the gameplay page. A second press returns to the previous menu, where
	/// SelectMenu plays the sound, so each press gives one sound.
	/// </summary>
	public void DoHelpMenu()
	{
		var helpTexture = (helpMenuIndex == 0) ? helpTextureControls : helpTextureGameplay;
		GUI.Label(helpMenuLabelRect, helpTexture);
		if (GUI.Button(helpMenuButtonRect, CreateContent("Next")))
		{
			helpMenuIndex++;
			if (helpMenuIndex == 2)
			{
				SelectMenu((isMainMenu) ? MenuState.MainMenu : MenuState.IngameMenu);
			}
			else
			{
				PlaySelectSound();
			}
		}
		UpdateMouseOver();
	}
	/// <summary>
	/// Sets the alignment on the shared Label style, and it stays set after the call.
	/// </summary>
	public void DrawText(Rect rect, string text, TextAnchor textAnchor)
	{
		var textStyle = GUI.skin.GetStyle("Label");
		textStyle.alignment = textAnchor;
		GUI.Label(rect, text, textStyle);
	}
	public void DoHighscoreMenu()
	{
		// Created on first display and dropped on Back, so each visit builds a new table.
		if (highscoreTable == null)
		{
			highscoreTable = new HighscoreTable();
		}
		// With uv.width 0.5, the width is 1.25*0.5*1024 = 640. The next line moves x to 500 - 320
		// = 180, which centers the header in a 1000-wide window.
		var highscoreRect = new Rect(highscoreMenuSize.x / 2, highscorePlacer.x, highscorePlacer.y * FLScore.highscoreUV.width * 1024f, highscorePlacer.y * FLScore.highscoreUV.height * 1024);
		highscoreRect.x -= .5f * highscoreRect.width;
		Graphics.DrawTexture(highscoreRect, overlayTexture, FLScore.highscoreUV, 0, 0, 0, 0, overlayColor, null);
		var labelStyle = GUI.skin.GetStyle("Label");
		// Rows start spacer2 below the header.
		float nextTableY = highscoreRect.y + highscoreRect.height + spacer2;
		Rect userRect = new Rect(highscoreTableSpacing.x, nextTableY, highscoreTableSpacing.y - highscoreTableSpacing.x, labelStyle.lineHeight + spacer2);
		Rect scoreRect = new Rect(highscoreTableSpacing.y, nextTableY, highscoreTableSpacing.z - highscoreTableSpacing.y, labelStyle.lineHeight + spacer2);
		int i = 0;
		foreach (ScoreLine scoreLine in highscoreTable.scores)
		{
			DrawText(userRect, scoreLine.user, TextAnchor.UpperLeft);
			DrawText(scoreRect, string.Empty + scoreLine.score, TextAnchor.UpperRight);
			// Each row is lineHeight + spacer2 tall, and both columns move down together.
			nextTableY += userRect.height;
			userRect.y = scoreRect.y = nextTableY;
			i++;
		}
		if (GUI.Button(backButtonRect, CreateContent("Back")))
		{
			highscoreTable = null;
			SelectMenu((isMainMenu) ? MenuState.MainMenu : MenuState.IngameMenu);
		}
		UpdateMouseOver();
	}
	/// <summary>
	/// RESUME asks FLSystem to close the pause menu. EXIT GAME closes it, terminates the system and
	/// loads the menu scene. If no FLSystem instance exists, EXIT GAME does nothing.
	/// </summary>
	public void DoIngameMenu()
	{
		FLSystem system = null;
		GUILayout.BeginVertical();
		BeginX();
		if (GUILayout.Button(CreateContent("RESUME GAME")))
		{
			PlaySelectSound();
			system = FLSystem.GetInstance();
			if (system)
			{
				system.StopIngameMenu();
			}
		}
		EndX();
		GUILayout.Space(ingameMenuSpacer);
		BeginX();
		if (GUILayout.Button(CreateContent("HELP")))
		{
			helpMenuIndex = 0;
			SelectMenu(MenuState.Help);
		}
		EndX();
		GUILayout.Space(ingameMenuSpacer);
		BeginX();
		if (GUILayout.Button(CreateContent("OPTIONS")))
		{
			SelectMenu(MenuState.Options);
		}
		EndX();
		GUILayout.Space(ingameMenuSpacer);
		BeginX();
		if (GUILayout.Button(CreateContent("EXIT GAME")))
		{
			system = FLSystem.GetInstance();
			if (system)
			{
				system.StopIngameMenu();
				system.Terminate();
				// Set before loading so that Awake in the "Menu" scene opens the main menu.
				Persistent.ingameMenu = Persistent.MENUSTART_MAINMENU;
				Application.LoadLevel("Menu");
			}
		}
		EndX();
		GUILayout.EndVertical();
		UpdateMouseOver();
	}
	public void ShowStory()
	{
		if (storyIndex <= 2)
		{
			float aspect = (1f * Screen.width) / Screen.height;
			float referenceAspect = 1.6f;
			// For 1920x1080 the aspect is about 1.778 and t is 0.9, so 192 columns go unused: x =
			// 96 and the width is 1728, which gives 1.6. Taller screens instead lose (t-1)*height
			// rows, split top and bottom.
			float t = referenceAspect / aspect;
			Rect pixelRect = new Rect(0, 0, Screen.width, Screen.height);
			if (t < 1)
			{
				float unusedPixelWidth = (1 - t) * Screen.width;
				pixelRect.x = .5f * unusedPixelWidth;
				pixelRect.width -= unusedPixelWidth;
			}
			else if (t > 1)
			{
				float unusedPixelHeight = (t - 1) * Screen.height;
				pixelRect.y = .5f * unusedPixelHeight;
				pixelRect.height -= unusedPixelHeight;
			}
			Graphics.DrawTexture(pixelRect, storyTextures[storyIndex], Utils.UVRect1024(0, 0, 1024, 640), 0, 0, 0, 0);
		}
		else
		{
			var frame = 13;
			// Frame 13 on a 4x4 grid: 13 % 4 = 1 gives u = 0.25, and 13 / 4 = 3 gives v = 0.75 -
			// 0.75 = 0.
			var frameUV = new Rect((frame % 4) * .25f, .75f - (frame / 4) * .25f, .25f, .25f);
			var sizeF = .125f * Screen.height;
			// The spinner is an eighth of the screen height and centered on the screen.
			var pixelRect = new Rect(.5f * (Screen.width - sizeF), .5f * (Screen.height - sizeF), sizeF, sizeF);
			Graphics.DrawTexture(pixelRect, loadingTexture, frameUV, 0, 0, 0, 0);
			// Moves x to the spinner's center and y to 80% of the height. The label is then
			// shifted left by half its width to center it.
			pixelRect.x += .5f * sizeF;
			pixelRect.y = .8f * Screen.height;
			// NOTE: this is always true because of the previously existing if-condition
			if (storyIndex > 2)
			{
				var labelStyle = GUI.skin.GetStyle("Label");
				var loadingLabel = "Loading...";
				var loadingLabelPixels = labelStyle.CalcScreenSize(labelStyle.CalcSize(new GUIContent(loadingLabel)));
				// The color is changed on the shared style, so it is restored after drawing.
				var oldTextColor = labelStyle.normal.textColor;
				labelStyle.normal.textColor = Color.black;
				pixelRect.x -= .5f * loadingLabelPixels.x;
				pixelRect.width = loadingLabelPixels.x;
				pixelRect.height = loadingLabelPixels.y;
				GUI.Label(pixelRect, loadingLabel);
				labelStyle.normal.textColor = oldTextColor;
			}
		}
	}
	/// <summary>
	/// After 0.2 s, draws the logo centered and scaled by screen height. Alpha is 1 - (1-t)^2. At t
	/// = 0.5 (2.5 s with the defaults) that gives 0.75, and at t = 1 it reaches full opacity.
	/// </summary>
	public void ShowIntro()
	{
		if (storyTimer > .2f)
		{
			float scale = Screen.height / virtualHeight;
			Vector2 sizeF = scale * introLogoSize;
			var pixelRect = new Rect(.5f * (Screen.width - sizeF.x), .5f * (Screen.height - sizeF.y), sizeF.x, sizeF.y);
			Color color = new Color(.5f, .5f, .5f, 0);
			float t = storyTimer / logoTime;
			color.a = 1f - ((1f - t) * (1f - t));
			Graphics.DrawTexture(pixelRect, menuTexture, Utils.UVRect1024(466, 820, 489, 140), 0, 0, 0, 0, color, null);
		}
	}
}
