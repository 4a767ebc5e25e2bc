/*
 * Draws the in-game heads-up display with Unity's immediate-mode GUI and runs the round countdown.
 * Awake registers the single static instance and checks the required references, and Start seeds
 * the timer and civilian count and builds the Drawer, whose cursor and colors every drawing method
 * shares and moves. On each repaint OnGUI layers the damage tint, counters, score, crosshair, hit
 * markers, timer, radar and weapon panel by placing the cursor and drawing sub-rectangles of the
 * HUD texture. Other code feeds state in through setters such as SetWeapon, SetEntranceState,
 * EnableHit and SetEndTexture, while Update plays the warning beeps and ends the round when time
 * runs out.
 */
using System;

using Boo.Lang.Runtime;
using UnityEngine;
[Serializable]
public class FLHUD : MonoBehaviour
{
	/// <summary>
	/// End-texture ids also index textureVDiv: ids 1 to 3 pick the band between textureVDiv[id-1]
	/// and textureVDiv[id], and ET_NONE means nothing is drawn.
	/// </summary>
	public static int ET_NONE = 0;
	public static int ET_LOSE_PLAYER_DEAD = 1;
	public static int ET_LOSE_CIVILIANS_DEAD = 2;
	public static int ET_WIN = 3;
	public GUISkin skin;
	public Vector2 fpsPlace = new Vector2(0.11f, 0.16242643f);
	public Rect demoLabelRect = new Rect(0.2164274f, 0.958546f, 100, 100);
	public float demoLabelScale = 2;
	public Vector2 waveSpawnPlace = new Vector2(0.5f, 0.16242643f);
	public Color hudBlendColor = new Color(0.796875f, 0.6640625f, 0.484375f, 1);
	public Color hudTextColor = new Color(1, 1, 1, 1);
	public Transform townHallTransform;
	public Transform tentTransform;
	public float radarRadiusHUD = 120;
	public float radarRadiusWorld = 100;
	public Texture hudTexture;
	public Texture bucketTexture;
	public Texture damageTexture;
	public Texture endTexture;
	public float roundTime = 5 * 60;
	/// <summary>
	/// Beep thresholds in seconds remaining; each list must be in descending order, because Update
	/// only checks the next unplayed entry and plays at most one beep of each kind per frame.
	/// </summary>
	public float[] lowbeeps = new float[] {60, 45, 30};
	public float[] highbeeps = new float[] {15, 10, 5, 4.5f, 3.5f, 3};
	private int lowbeepIndex = 0;
	private int highbeepIndex = 0;
	private Weapon currentWeapon;
	/// <summary>
	/// Indexes entranceRects, so it must stay within 0 to 5.
	/// </summary>
	private int entranceState = 0;
	private int civiliansLeft = 0;
	/// <summary>
	/// Selects the weapon panel: 0 to 4 index weaponRects, the spacer array built in OnGUI and the
	/// switch cases, all in the same order.
	/// </summary>
	private int renderWeapon = 0;
	private int renderEntrance = 0;
	/// <summary>
	/// Infinite until Start copies roundTime in, so no beep threshold is crossed before then.
	/// </summary>
	private float timeLeft = Mathf.Infinity;
	private Drawer drawer;
	private static FLHUD instance;
	private int endTextureIndex = ET_NONE;
	private float endTextureTimer = 0;
	public Vector2 entranceSpacer = new Vector2(10, 10);
	public Vector2 civiliansLeftSpacer = new Vector2(25, 25);
	public Vector2 civiliansLeftTextSpacer = new Vector2(218, 65);
	public Vector2 timeLeftSpacer = new Vector2(10, 10);
	public Vector2 radarSpacer = new Vector2(10, 10);
	public Vector2 pistolSpacer = new Vector2(-93.98673f, -19.71524f);
	public Vector2 pistolAmmoSpacer = new Vector2(107.7426f, 29.47821f);
	public Vector2 pistolAmmoSize = new Vector2(20.82767f, 9.433692f);
	public Vector2 famasSpacer = new Vector2(-93.98673f, -19.71524f);
	public Vector2 famasAmmoSpacer = new Vector2(199.1609f, 8.47436f);
	public Vector2 famasAmmoSize = new Vector2(24.69539f, 6.875975f);
	public Vector2 famasClipSpacer = new Vector2(185.3875f, 135.05f);
	public Vector2 rpgSpacer = new Vector2(-93.98673f, -19.71524f);
	public Vector2 rpgAmmoSpacer = new Vector2(225.7945f, 149.1029f);
	public Vector2 radioSpacer = new Vector2(-93.98673f, -19.71524f);
	public Vector2 radioAmmoSpacer = new Vector2(-41.17657f, -70.0499f);
	public Vector2 miniGunSpacer = new Vector2(-93.98673f, -19.71524f);
	public Vector2 miniGunAmmoSpacer = new Vector2(225.8694f, 126.7092f);
	public Vector2 scoreOffset = new Vector2(322, 176);
	public Vector2 scoreBucketOffset = new Vector2(-39, -17);
	public Vector2 scoreBucketSize = new Vector2(40, 40);
	public Vector2 scoreGroupIconSize = new Vector2(50, 50);
	public Vector2 scoreGroupTextSpacer = new Vector2(0, 0);
	public Vector2 scoreGroupIconSpacer = new Vector2(0, 0);
	public Vector2 scoreGroupLineAnchor = new Vector2(0.25f, 0.1f);
	public Vector2 scorePairLineAnchor = new Vector2(0.25f, 0.1f);
	private Rect[] entranceRects = new Rect[6]{new Rect(616, 26, 12, 96), new Rect(636, 26, 12, 96), new Rect(656, 26, 12, 96), new Rect(676, 26, 12, 96), new Rect(696, 26, 12, 96), new Rect(716, 26, 12, 96)};
	/// <summary>
	/// Source rectangles drawn from the Drawer's current texture; all of these except bucketRect
	/// belong to hudTexture.
	/// </summary>
	private static Rect bucketRect = new Rect(45, 902, 52, 52);
	private static Rect[] weaponRects = new Rect[5]{new Rect(809, 25, 175, 188), new Rect(690, 216, 251, 167), new Rect(672, 382, 265, 198), new Rect(718, 778, 135, 246), new Rect(678, 581, 259, 191)};
	private static Rect batteryRect = new Rect(670, 937, 24, 31);
	private static Rect timeLeftRect = new Rect(472, 399, 180, 67);
	private static Rect civiliansLeftRect = new Rect(269, 11, 325, 177);
	private static Rect townhallBlipRect = new Rect(273, 262, 69, 56);
	private static Rect toolboxBlipRect = new Rect(223, 298, 34, 30);
	private static Rect ammoboxBlipRect = new Rect(214, 345, 46, 26);
	private static Rect minigunBlipRect = new Rect(154, 345, 45, 25);
	private static Rect tentBlipRect = new Rect(154, 275, 59, 46);
	private static Rect enemyBlipRect = new Rect(24, 302, 18, 18);
	private static Rect blackPixelRect = new Rect(912, 53, 1, 1);
	private static Rect crosshairRectH = new Rect(367, 317, 34, 12);
	private static Rect crosshairRectV = new Rect(377, 273, 12, 34);
	public float crosshairMinScale = 1;
	public float crosshairMaxScale = 2;
	public int crosshairMinSpacer = 10;
	public int crosshairMaxSpacer = 10;
	public float crosshairFactor = 0;
	public float endTextureSize = 1024;
	public Vector2 endTextureOffsetWin = new Vector2(0.5f, 0.8f);
	public Vector2 endTextureOffsetLose = new Vector2(0.5f, 0.5f);
	private Vector4 hitCircle = new Vector4(299, 570, 256, 23);
	public int hitCircleRadius = 132;
	public float hitCircleScale = 0.5249081f;
	/// <summary>
	/// Vertical bounds in endTexture's UV space. For ET_WIN (3) the band runs from 0 to 0.378; for
	/// ET_LOSE_PLAYER_DEAD (1) it runs from 0.71 to 1.
	/// </summary>
	private static float[] textureVDiv = new float[4]{1, 0.71f, 0.378f, 0};
	/// <summary>
	/// The three hit-marker shapes are padded by 14 or 16 units; the other directions are produced
	/// by mirroring these.
	/// </summary>
	private static Rect hitDirectionUpperCenter = new Rect(472, 566 - 16, 167, 42 + 16);
	private static Rect hitDirectionUpperLeft = new Rect(326 - 14, 597 - 14, 124 + 14, 124 + 14);
	private static Rect hitDirectionLeftCenter = new Rect(300 - 14, 744, 32 + 14, 167);
	private static Rect[] hitDirectionRects = new Rect[3]{hitDirectionUpperCenter, hitDirectionUpperLeft, hitDirectionLeftCenter};
	/// <summary>
	/// One entry per hit direction, in 45-degree steps clockwise from the top: [shape index into
	/// hitDirectionRects, flip flags]. For example, direction 2 (right) mirrors the left-centre
	/// shape in X, and direction 4 (bottom) flips the upper-centre shape in Y.
	/// </summary>
	private static int[][] alignHitDirectionRects = new int[][]{new int[]{0, Drawer.FLIP_NONE}, new int[]{1, Drawer.FLIP_X}, new int[]{2, Drawer.FLIP_X}, new int[]{1, Drawer.FLIP_X | Drawer.FLIP_Y}, new int[]{0, Drawer.FLIP_Y}, new int[]{1, Drawer.FLIP_Y}, new int[]{2, Drawer.FLIP_NONE}, new int[]{1, Drawer.FLIP_NONE}};
	/// <summary>
	/// Per-direction expiry times in Time.time seconds; a marker is shown while its time is still
	/// in the future.
	/// </summary>
	private float[] hitDirectionTimers = new float[8];

	public static FLHUD GetInstance() => instance;
	/// <summary>
	/// Throws on the first missing reference, so a misconfigured scene fails before Start builds
	/// the Drawer from hudTexture.
	/// </summary>
	public void Awake()
	{
		instance = this;
		if (!townHallTransform)
			throw new Exception("townHallTransform not set");
		if (!tentTransform)
			throw new Exception("tentTransform not set");
		if (!hudTexture)
			throw new Exception("hudTexture missing!");
		if (!bucketTexture)
			throw new Exception("bucketTexture missing!");
		if (!damageTexture)
			throw new Exception("damageTexture missing!");
		if (!endTexture)
			throw new Exception("endTexture missing!");
	}
	public void Start()
	{
		timeLeft = roundTime;
		// Relies on FLSystem.civilianCount already being set when Start runs.
		civiliansLeft = (int)FLSystem.civilianCount;
		drawer = new Drawer(hudTexture);
		drawer.SetColor(hudBlendColor);
	}
	public void SetWeapon(int weaponIndex, Weapon weapon)
	{
		renderWeapon = weaponIndex;
		currentWeapon = weapon;
	}
	public void SetEntranceState(int entranceIndex) => entranceState = entranceIndex;
	/// <summary>
	/// Converts the world offset into the player's local frame and discards height. Anything within
	/// radarRadiusWorld is scaled linearly, and anything farther is pinned to the radar rim. With
	/// 120 and 100: 50 units ahead gives scale 1.2 and (0, -60); 300 ahead gives scale 0.4 and (0,
	/// -120). Z is negated because GUI y grows downward.
	/// </summary>
	public Vector2 ProjectMinimap(Transform playerTransform, Transform objTrans)
	{
		Vector3 diff = objTrans.position - playerTransform.position;
		Vector3 localDiff = playerTransform.InverseTransformDirection(diff);
		localDiff.y = 0;
		float scaleFactor = radarRadiusHUD / Mathf.Max(radarRadiusWorld, localDiff.magnitude);
		return new Vector2(localDiff.x * scaleFactor, -localDiff.z * scaleFactor);
	}
	public void DrawRadarBlip(Vector2 radarCenter, Transform playerTransform, Transform @object, Rect objRect)
	{
		Vector2 localProj = ProjectMinimap(playerTransform, @object);
		drawer.SetCursor(radarCenter);
		drawer.MoveCursor(localProj);
		drawer.Draw(objRect, Drawer.ALIGN_CENTER);
	}
	private static Vector2 GetCenter(Rect rect) => new Vector2(rect.x + 0.5f * rect.width, rect.y + 0.5f * rect.height);
	private static Rect GetRect(Vector2 vec2) => new Rect(vec2.x * Screen.width, vec2.y * Screen.height, 0, 0);
	/// <summary>
	/// Treats bucketTexture as a 4x4 grid of animation frames. For example, index 5 gives column 1,
	/// row 1, so x and y are each a quarter of the texture.
	/// </summary>
	public Rect GetAnimBucketRect(int index)
	{
		float width = 0.25f * bucketTexture.width;
		float height = 0.25f * bucketTexture.height;
		return new Rect(index % 4 * width, index / 4 * height, width, height);
	}
	public void DrawScore()
	{
		int width = Screen.width;
		int height = Screen.height;
		ScoreSystem scoreSystemInstance = ScoreSystem.GetInstance();
		ScorePair pair = scoreSystemInstance.GetScorePair();
		drawer.SetCursor(new Vector2(0, 0));
		drawer.MoveCursor(scoreOffset);
		drawer.DrawText(string.Empty + scoreSystemInstance.GetScore(), Drawer.ALIGN_CENTERRIGHT);
		drawer.SetCursor(new Vector2(0, 0));
		drawer.MoveCursor(scoreOffset);
		drawer.MoveCursor(scoreBucketOffset);
		drawer.SetTexture(bucketTexture);
		int localBucketFrame;
		// Plays the bucket animation only while the pair is fading. An alpha of 0.5 gives frame 8,
		// and because alpha stays above 0 the frame never reaches 16. An alpha of exactly 0 or 1
		// shows frame 0.
		if (pair.alpha < 1 && pair.alpha > 0)
			localBucketFrame = (int)((1 - pair.alpha) * 16);
		else
			localBucketFrame = 0;
		drawer.Draw(GetAnimBucketRect(localBucketFrame), scoreBucketSize, Drawer.ALIGN_CENTERLEFT);
		drawer.SetTexture(hudTexture);
		ScoreGroup grp = scoreSystemInstance.GetCurrentScoreGroup();
		float textAlpha;
		// Fades the whole group line by the group's alpha, then restores both alphas so later HUD
		// elements are not faded.
		if (grp.alpha > 0)
		{
			textAlpha = drawer.textColor.a;
			float startAlpha = drawer.color.a;
			drawer.textColor.a = grp.alpha;
			drawer.color.a = grp.alpha;
			Rect bodyCounterRect = new Rect(197 + 6, 935, 123, 79);
			Rect headCounterRect = new Rect(319 - 4, 935, 123, 79);
			Rect explodeCounterRect = new Rect(433, 935, 123, 79);
			drawer.SetCursor(new Vector2(scoreGroupLineAnchor.x * width, scoreGroupLineAnchor.y * height));
			drawer.Draw(bodyCounterRect, scoreGroupIconSize, Drawer.ALIGN_CENTERLEFT);
			drawer.MoveCursor(scoreGroupTextSpacer);
			// Pads the count to two characters, so 3 becomes " 3x".
			drawer.DrawText(string.Format("{0,2}x", grp.numBodyEvents), Drawer.ALIGN_CENTERLEFT);
			drawer.MoveCursor(scoreGroupIconSpacer);
			drawer.Draw(headCounterRect, scoreGroupIconSize, Drawer.ALIGN_CENTERLEFT);
			drawer.MoveCursor(scoreGroupTextSpacer);
			drawer.DrawText(string.Format("{0,2}x", grp.numHeadEvents), Drawer.ALIGN_CENTERLEFT);
			drawer.MoveCursor(scoreGroupIconSpacer);
			drawer.Draw(explodeCounterRect, scoreGroupIconSize, Drawer.ALIGN_CENTERLEFT);
			drawer.MoveCursor(scoreGroupTextSpacer);
			drawer.DrawText(string.Format("{0,2}x", grp.numExplodeEvents), Drawer.ALIGN_CENTERLEFT);
			drawer.MoveCursor(scoreGroupIconSpacer);
			drawer.textColor.a = textAlpha;
			drawer.color.a = startAlpha;
		}
		if (pair.alpha > 0)
		{
			textAlpha = drawer.textColor.a;
			drawer.textColor.a = pair.alpha;
			drawer.SetCursor(new Vector2(width * scorePairLineAnchor.x, height * scorePairLineAnchor.y));
			// A score of 50 with a bonus of 10 reads "50d + 10B"; the bonus part is dropped when
			// it is not positive.
			string str = string.Empty + pair.score + "d";
			if (pair.bonusScore > 0)
				str += " + " + pair.bonusScore + "B";
			drawer.DrawText(str, Drawer.ALIGN_TOPCENTER);
			drawer.textColor.a = textAlpha;
		}
	}
	public void SetCrossHairFactor(float factor) => crosshairFactor = factor;
	/// <summary>
	/// Draws four arms around the screen centre with cumulative cursor moves. Up by the spacer for
	/// the top arm, down twice the spacer for the bottom arm, then back to centre height at -spacer
	/// x for the left arm, then +2 spacers for the right arm. Mathf.Lerp clamps the factor to 0 to
	/// 1.
	/// </summary>
	public void DrawCrosshair()
	{
		int width = Screen.width;
		int height = Screen.height;
		drawer.SetCursor(new Vector2(width / 2, height / 2));
		Vector2 crosshairSize = Mathf.Lerp(crosshairMinScale, crosshairMaxScale, crosshairFactor) * new Vector2(crosshairRectV.width, crosshairRectV.height);
		float crosshairSpacer = Mathf.Lerp(crosshairMinSpacer, crosshairMaxSpacer, crosshairFactor);
		drawer.MoveCursor(new Vector2(0, -crosshairSpacer));
		drawer.Draw(crosshairRectV, crosshairSize, Drawer.ALIGN_BOTTOMCENTER);
		drawer.MoveCursor(new Vector2(0, 2 * crosshairSpacer));
		drawer.Draw(crosshairRectV, crosshairSize, Drawer.ALIGN_TOPCENTER);
		// The horizontal arms reuse the vertical arm's size with width and height swapped.
		Vector2 crosshairHSize = new Vector2(crosshairSize.y, crosshairSize.x);
		drawer.MoveCursor(new Vector2(-crosshairSpacer, -crosshairSpacer));
		drawer.Draw(crosshairRectH, crosshairHSize, Drawer.ALIGN_CENTERRIGHT);
		drawer.MoveCursor(new Vector2(2 * crosshairSpacer, 0));
		drawer.Draw(crosshairRectH, crosshairHSize, Drawer.ALIGN_CENTERLEFT);
	}
	public void OnGUI()
	{
		GUI.skin = skin;
		// OnGUI also runs for layout and input events, so all drawing is limited to Repaint to
		// draw once per frame.
		if (Event.current.type == EventType.Repaint)
		{
			int width = Screen.width;
			int height = Screen.height;
			Rect rect = default(Rect);
			ThirdPersonController ctrl = FLSystem.GetInstance().GetPlayerController();
			if (ctrl)
			{
				// The injury factor is cubed so the tint stays faint until health is low. At half
				// health the alpha is 0.5 × 0.125 = 0.0625, and at full health it is 0.
				float playerInjuryFactor = 1 - ctrl.GetHitPoints() / ctrl.GetMaxHitPoints();
				Color damageColor = new Color(0.3f, 0.3f, 0.3f, 0.5f * playerInjuryFactor * playerInjuryFactor * playerInjuryFactor);
				Graphics.DrawTexture(new Rect(0, 0, width, height), damageTexture, new Rect(0, 0, 1, 1), 0, 0, 0, 0, damageColor, null);
			}
			Persistent.GetInstance().DrawVignette();
			// rect is still the zero default here, so the civilians panel is anchored from the
			// top-left corner.
			drawer.SetCursor(new Vector2(rect.x + rect.width, 0));
			drawer.MoveCursor(civiliansLeftSpacer);
			drawer.Draw(civiliansLeftRect, Drawer.ALIGN_TOPLEFT);
			drawer.MoveCursor(civiliansLeftTextSpacer);
			drawer.DrawText(string.Format("{0,2}/{1,2}", civiliansLeft, FLSystem.civilianCount), Drawer.ALIGN_TOPLEFT);
			drawer.SetCursor(new Vector2(0, 0));
			drawer.MoveCursor(entranceSpacer);
			rect = drawer.Draw(entranceRects[entranceState], Drawer.ALIGN_TOPLEFT);
			DrawScore();
			// The crosshair, hit markers, radar and weapon panel are hidden during the end
			// sequence.
			if (!FLSystem.endSequenceMode)
			{
				DrawCrosshair();
				DrawHitDirection();
			}
			drawer.SetCursor(new Vector2(0, 0));
			drawer.MoveCursor(timeLeftSpacer);
			rect = drawer.Draw(timeLeftRect, Drawer.ALIGN_TOPLEFT);
			drawer.Advance(0.5f, 0.5f);
			int iTimeLeft = (int)timeLeft;
			// 125.7 seconds truncates to 125 and shows "02:05".
			string strTimeLeft = string.Format("{0:00}:{1:00}", iTimeLeft / 60, iTimeLeft % 60);
			drawer.DrawText(strTimeLeft, Drawer.ALIGN_CENTER);
			if (!FLSystem.endSequenceMode)
			{
				drawer.SetCursor(new Vector2(width, 0));
				drawer.MoveCursor(radarSpacer);
				// The radar background sits at the top right, and its centre anchors every blip
				// drawn below.
				rect = drawer.Draw(new Rect(8, 8, 248, 248), Drawer.ALIGN_TOPRIGHT);
				Transform playerTransform = FLSystem.GetInstance().GetPlayer().transform;
				Vector2 radarCenter = GetCenter(rect);
				DrawRadarBlip(radarCenter, playerTransform, townHallTransform, townhallBlipRect);
				TentScript tentItemScript = (TentScript)tentTransform.GetComponent(typeof(TentScript));
				if (tentItemScript)
				{
					Color oldColor = default(Color);
					// An unusable tent is drawn greyed out; the previous color is restored so the
					// blips drawn after it keep the normal tint.
					if (!tentItemScript.CanUse())
					{
						oldColor = drawer.color;
						drawer.color = new Color(0.1f, 0.1f, 0.1f, 0.5f);
					}
					DrawRadarBlip(radarCenter, playerTransform, tentTransform, tentBlipRect);
					if (!tentItemScript.CanUse())
						drawer.color = oldColor;
					GameObject repairItem = tentItemScript.GetPickup(PickupType.Repair);
					if (repairItem)
						DrawRadarBlip(radarCenter, playerTransform, repairItem.transform, toolboxBlipRect);
					GameObject ammoItem = tentItemScript.GetPickup(PickupType.Ammo);
					if (ammoItem)
						DrawRadarBlip(radarCenter, playerTransform, ammoItem.transform, ammoboxBlipRect);
				}
				Wave currentWave = WaveSpawner.GetInstance().GetWave();
				if (currentWave != null)
					foreach (GameObject enemy in currentWave.GetEnemies())
					{
						// Destroyed enemies fail Unity's object test and are skipped, as are
						// enemies that are no longer alive.
						if (enemy)
						{
							EnemyScript enemyScript = (EnemyScript)enemy.GetComponent(typeof(EnemyScript));
							if (enemyScript.IsAlive())
							{
								DrawRadarBlip(radarCenter, playerTransform, enemy.transform, enemyBlipRect);
							}
						}
					}
			}
			if (!FLSystem.endSequenceMode)
			{
				// Must list the spacers in the same order as weaponRects.
				Vector2[] weaponRenderSpacer = new Vector2[]{pistolSpacer, famasSpacer, rpgSpacer, radioSpacer, miniGunSpacer};
				drawer.SetCursor(new Vector2(width, height));
				drawer.MoveCursor(weaponRenderSpacer[renderWeapon]);
				rect = drawer.Draw(weaponRects[renderWeapon], Drawer.ALIGN_BOTTOMRIGHT);
				// currentWeapon is read here, so SetWeapon must have been called before the first
				// repaint outside the end sequence.
				int clipAmmo = currentWeapon.GetClipAmmo();
				int clipSize = currentWeapon.GetClipSize();
				switch (renderWeapon)
				{
					case 0:
						drawer.SetCursor(new Vector2(rect.x, rect.y));
						drawer.MoveCursor(pistolAmmoSpacer);
						// Stretches one black pixel over the spent rounds. For example, 3 spent
						// rounds make the pistol cover 3 × 9.43 ≈ 28.3 units tall.
						drawer.Draw(blackPixelRect, new Vector2(pistolAmmoSize.x, pistolAmmoSize.y * (clipSize - clipAmmo)), Drawer.ALIGN_TOPLEFT);
						break;
					case 1:
						drawer.SetCursor(new Vector2(rect.x, rect.y));
						drawer.MoveCursor(famasAmmoSpacer);
						drawer.Draw(blackPixelRect, new Vector2(famasAmmoSize.x, famasAmmoSize.y * (clipSize - clipAmmo)), Drawer.ALIGN_TOPLEFT);
						// Integer division counts the full clips held: 75 rounds with a 30-round
						// clip shows 2.
						int preAmmo = currentWeapon.GetAmmo() / clipSize;
						drawer.SetCursor(new Vector2(rect.x, rect.y));
						drawer.MoveCursor(famasClipSpacer);
						drawer.DrawText(string.Empty + preAmmo, Drawer.ALIGN_CENTER);
						break;
					case 2:
						drawer.SetCursor(new Vector2(rect.x, rect.y));
						drawer.MoveCursor(rpgAmmoSpacer);
						drawer.DrawText(string.Empty + clipAmmo, Drawer.ALIGN_CENTER);
						break;
					case 3:
						// The cursor is not reset here, so the battery is offset from wherever the
						// weapon Draw left it. It is shown only while the clip holds ammo.
						if (clipAmmo > 0)
						{
							drawer.MoveCursor(radioAmmoSpacer);
							drawer.Draw(batteryRect, Drawer.ALIGN_CENTER);
						}
						break;
					case 4:
						drawer.SetCursor(new Vector2(rect.x, rect.y));
						drawer.MoveCursor(miniGunAmmoSpacer);
						drawer.DrawText(string.Empty + clipAmmo, Drawer.ALIGN_CENTER);
						break;
				}
			}
			// Drawn last so the end banner overlays the rest of the HUD.
			if (endTextureIndex != ET_NONE)
				UpdateEndTexture();
		}
	}
	public void Update()
	{
		if (!FLSystem.endSequenceMode)
		{
			if (lowbeepIndex < lowbeeps.Length && timeLeft < lowbeeps[lowbeepIndex])
			{
				Sounds.PlayerPlayOneShot("beep-Low", Sounds.VOLUME_BEEP_LOW);
				lowbeepIndex++;
			}
			if (highbeepIndex < highbeeps.Length && timeLeft < highbeeps[highbeepIndex])
			{
				Sounds.PlayerPlayOneShot("beep-High", Sounds.VOLUME_BEEP_HIGH);
				highbeepIndex++;
			}
			// Once the time is zero or below (or NaN), it is clamped to 0 and the round-end
			// trigger fires; otherwise the timer counts down by frame time.
			if (!(timeLeft > 0))
			{
				timeLeft = 0;
				FLSystem.GetInstance().EndTrigger(true);
			}
			else
				timeLeft -= Time.deltaTime;
		}
	}
	private void UpdateEndTexture()
	{
		// Needs endTextureIndex of at least 1; OnGUI's ET_NONE check keeps index 0 out of this
		// method.
		float vdiv1 = textureVDiv[endTextureIndex];
		float vdiv2 = textureVDiv[endTextureIndex - 1];
		// Size scales with screen height, so the banner keeps its proportion. Its height is the
		// band fraction of the full size; the ET_WIN band, for instance, is 0.378 of
		// endTextureSize.
		float scale = Screen.height / Persistent.magicScale;
		float locWidth = scale * endTextureSize;
		float locHeight = scale * endTextureSize * (vdiv2 - vdiv1);
		Vector2 finalSpacer = endTextureIndex != ET_WIN ? endTextureOffsetLose : endTextureOffsetWin;
		Rect locRect = new Rect(finalSpacer.x * Screen.width - 0.5f * locWidth, finalSpacer.y * Screen.height - 0.5f * locHeight, locWidth, locHeight);
		// Alpha rises by 0.25 per second and holds at 0.5 after two seconds.
		Color vignetteColor = new Color(0.5f, 0.5f, 0.5f, Mathf.Min(0.25f * endTextureTimer, 0.5f));
		// Dividing by timeScale keeps the fade at real-time speed even when the game is slowed.
		endTextureTimer += Time.deltaTime / Time.timeScale;
		Graphics.DrawTexture(locRect, endTexture, new Rect(0, vdiv1, 1, vdiv2 - vdiv1), 0, 0, 0, 0, vignetteColor, null);
	}
	public void SetEndTexture(int textureID)
	{
		endTextureIndex = textureID;
		// Restarts the fade so each new end state fades in from transparent.
		endTextureTimer = 0;
	}
	public int GetTimeLeft() => (int)timeLeft;
	/// <summary>
	/// The value arrives boxed and is unboxed to an int through the Boo runtime.
	/// </summary>
	public void SetCiviliansLeft(object civiliansLeft) => this.civiliansLeft = RuntimeServices.UnboxInt32(civiliansLeft);
	/// <summary>
	/// Afterwards GetInstance returns null until another HUD's Awake runs.
	/// </summary>
	public void OnGameEnded() => instance = null;
	/// <summary>
	/// Index 0 to 7 follows the directions in alignHitDirectionRects. Each hit keeps its marker
	/// visible for one second.
	/// </summary>
	public void EnableHit(int index) => hitDirectionTimers[index] = Time.time + 1;
	private void DrawHitDirection()
	{
		float time = Time.time;
		for (int hitIdx = 0; hitIdx < 8; hitIdx++)
			if (hitDirectionTimers[hitIdx] > time)
			{
				// Places the marker on a circle around the screen centre. For direction 1, sin and
				// cos are 0.707, so a radius of 132 moves it by about (93, -93), up and to the
				// right.
				float localX = Mathf.Sin(hitIdx * 0.25f * Mathf.PI);
				float localY = Mathf.Cos(hitIdx * 0.25f * Mathf.PI);
				drawer.SetCursor(new Vector2(0.5f * Screen.width, 0.5f * Screen.height));
				drawer.MoveCursor(new Vector2(localX * hitCircleRadius, -localY * hitCircleRadius));
				Rect localRect = hitDirectionRects[alignHitDirectionRects[hitIdx][0]];
				drawer.Draw(localRect, new Vector2(hitCircleScale * localRect.width, hitCircleScale * localRect.height), Drawer.ALIGN_CENTER, alignHitDirectionRects[hitIdx][1]);
			}
	}
	/// <summary>
	/// Returns null when the tent transform is unset or has no TentScript.
	/// </summary>
	public TentScript GetTentScript()
	{
		TentScript tentScript = null;
		if (tentTransform)
			tentScript = (TentScript)tentTransform.GetComponent(typeof(TentScript));
		return tentScript;
	}
}
