// The levels, built in code with what the scripts look up (no Unity scene or prefab files): the
// pieces every level shares, the Menu and the Score level. The Game level is in GameLevel.cs.
using UnityEngine;

public static partial class Levels
{
	public static void Register()
	{
		Engine.RegisterLevel("Menu", BuildMenu);
		Engine.RegisterLevel("Score", BuildScore);
		Engine.RegisterLevel("Game", BuildGame);
	}

	// a named blank placeholder texture
	static Texture2D Tex(string name)
	{
		Texture2D texture = new Texture2D(1024, 1024);
		texture.name = name;
		return texture;
	}

	static GameObject Node(string name, GameObject parent)
	{
		GameObject go = new GameObject(name);
		if (parent) go.transform.parent = parent.transform;
		return go;
	}

	static T Add<T>(GameObject go) where T : Component
	{
		return go.AddComponent<T>();
	}

	static GUISkin Skin()
	{
		GUISkin skin = new GUISkin();
		skin.name = "FLSkin";
		return skin;
	}

	// the persistent prefab: settings, cursor, vignette and the music with its two faders
	static GameObject PersistentPrefab()
	{
		GameObject go = new GameObject("Persistent");
		Persistent persistent = Add<Persistent>(go);
		persistent.overlayTexture = Tex("overlay");
		persistent.hudTexture = Tex("hud");
		Add<MusicScript>(go);
		Add<AudioSource>(go).loop = false;
		Add<AudioSource>(go).loop = false;
		Engine.MakePrefab(go);
		return go;
	}

	static GameObject MainCamera(GameObject parent)
	{
		GameObject go = Node("Main Camera", parent);
		go.tag = "MainCamera";
		Add<Camera>(go);
		Add<AudioListener>(go);
		Add<AudioSource>(go);
		return go;
	}

	static void BuildMenu()
	{
		MainCamera(null);
		Node("Camera", null).transform.position = new Vector3(0, 2, -10);
		GameObject menuPrefab = Node("MenuPrefab", null);
		Add<MeshRenderer>(Node("Menu_FBX", menuPrefab));

		Menu(Node("Menu", null), Skin(), PersistentPrefab()).wobbleTransform = menuPrefab.transform;

		Add<MenuScript>(Node("Authentication", null)).skin = Skin();
	}

	// the main menu, and the in-game menu's prefab
	static FLMenu Menu(GameObject go, GUISkin skin, GameObject persistent)
	{
		FLMenu menu = Add<FLMenu>(go);
		menu.guiSkin = skin;
		menu.persistentPrefab = persistent;
		menu.menuTexture = Tex("menu");
		menu.storyTexture1 = Tex("story1");
		menu.storyTexture2 = Tex("story2");
		menu.storyTexture3 = Tex("story3");
		menu.loadingTexture = Tex("loading");
		menu.helpTextureControls = Tex("help-controls");
		menu.helpTextureGameplay = Tex("help-gameplay");
		menu.overlayTexture = Tex("overlay");
		return menu;
	}

	static void BuildScore()
	{
		MainCamera(null);
		FLScore score = Add<FLScore>(Node("Score", null));
		score.guiSkin = Skin();
		score.persistentPrefab = PersistentPrefab();
		score.overlayTexture = Tex("overlay");
		score.bucketTexture = Tex("bucket");
	}
}
