/*
 * Runs a scripted tutorial as a list of steps, each holding a step type and a message.
 * NextTutorial fades out the current message, advances the index and shows the next text. Update
 * checks the current step's completion condition each frame and starts NextTutorial when the
 * condition is met. Two steps drive the WaveSpawner and lower pistol damage for a while. After the
 * last step the game terminates and loads the menu.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class BootcampScript : MonoBehaviour {
	private MessageScript tutorialMessage = null;

	/// <summary>
	/// Step type codes; Update only compares them for equality, so they just need distinct values.
	/// </summary>
	private static int USE_WASD = 0;
	private static int USE_MOUSE = 1;
	private static int USE_JUMP = 8;
	private static int USE_LMB = 2;
	private static int USE_RMB = 3;
	private static int USE_RMB_2 = 5;
	private static int USE_RELOAD = 6;
	private static int USE_SWITCH = 7;

	private static int WAIT_5 = 9;
	private static int APPROACH_TENT = 10;
	private static int USE_TENT = 11;
	private static int PICKUP_AMMO = 12;
	private static int PICKUP_TOOLBOX = 13;
	private static int TRIGGER_WAVE_1 = 14;
	private static int TRIGGER_WAVE_2 = 15;

	/// <summary>
	/// Each entry has the form {step type, message}. Element 0 is cast to int and element 1 to
	/// string, so every entry must keep that shape.
	/// </summary>
	private static object[][] tutorialDefinitions = new object[][]
	{
		new object[] {WAIT_5, "Welcome to the Boot Camp!\n Here you will learn how to play Foreign Legion."},
		new object[] {USE_WASD, "Use the \"W, A, S, and D\" keys to move around."},
		new object[] {USE_MOUSE, "Use the mouse to look around."},
		new object[] {WAIT_5, "The town looks peaceful for now.\nLets explore a little bit."},
		new object[] {USE_JUMP, "To clear obstacles you can also jump.\nTry pressing the \"SPACEBAR\"."},
		new object[] {WAIT_5, "Your weapons are your primary tools.\nCurrently, you are holding a pistol."},
		new object[] {USE_LMB, "Use the \"Left Mouse Button\" to fire your pistol."},
		new object[] {USE_RMB, "You can also look over the shoulder.\nTry pressing the \"Right Mouse Button\"."},
		new object[] {WAIT_5, "You can now fire much more accurately.\nHowever, you move much slower."},
		new object[] {WAIT_5, "You can easily switch back.\nJust press the \"Right Mouse Button\" again."},
		new object[] {WAIT_5, "This way you'll fire less accurately,\nbut you will move around much easier."},
		new object[] {USE_RELOAD, "Press the \"R\" key to reload your weapon."},
		new object[] {WAIT_5, "Do you see the radar on the top-right?\nThe white arrow on the radar is you."},
		new object[] {WAIT_5, "Quick, take cover! An enemy is approaching!"},
		new object[] {TRIGGER_WAVE_1, "Look for a red dot on your radar. That's him!\nShoot him in the head."},
		new object[] {WAIT_5, "Special type of kills give you more score.\nHeadshots and explosions in particular..."},
		new object[] {APPROACH_TENT, "Lets call in for some supplies.\nLook for a tent icon on your radar."},
		new object[] {USE_TENT, "This is your base of operations.\nWalk through the tent to request air support."},
		new object[] {WAIT_5, "Supplies will now be dropped in town.\nSimply find them and pick them up."},
		new object[] {WAIT_5, "Supplies help you recover ammunition.\nThere are also tools to repair the town hall."},
		new object[] {WAIT_5, "Another enemy is approaching!\nThis one will try to destroy the town hall."},
		new object[] {TRIGGER_WAVE_2, "Your mission is to protect the town hall.\nStop him! Shoot his explosives!"},
		new object[] {USE_SWITCH, "That pistol isn't your only weapon.\nUse the \"Mouse Wheel\" to change weapons."},
		new object[] {WAIT_5, "These will help you in battle.\nSome can, even take out entire enemy groups."},
		new object[] {WAIT_5, "You did good, soldier.\nDo you think your ready for the real deal?"},
	};

	/// <summary>
	/// -1 means no step is active, either before the first message or during a transition; Update
	/// returns at once while it is -1.
	/// </summary>
	private int tutorialIndex = -1;
	/// <summary>
	/// Bit flags for the directions seen: 1 forward, 2 back, 4 right, 8 left.
	/// </summary>
	private int tutorial_wasdState = 0;
	private float tutorial_mouseMovement = 0;

	public void Start() {
		StartCoroutine(NextTutorial());
		// Weapon switching stays off until the USE_SWITCH step turns it on.
		FLSystem.allowWeaponSwitch = false;
	}

	private static Weapon GetPistol() {
		ThirdPersonController controller = FLSystem.GetInstance().GetPlayerController();
		// The wave steps call this every frame to get the pistol whose damage they change.
		return controller.SwitchToWeapon(Weapons.PISTOL);
	}

	public void Update() {
		if (tutorialIndex == -1)
			return;
			
		object[] tutorialDef = tutorialDefinitions[tutorialIndex];
		int tutorialType = (int)tutorialDef[0];
		
		bool complete = false;
		if (tutorialType == USE_WASD) {
			float y = Input.GetAxisRaw("Vertical");
			float x = Input.GetAxisRaw("Horizontal");

			if (y > 0.25f) 
				tutorial_wasdState |= 1;
			if (y < -0.25f) 
				tutorial_wasdState |= 2;
			if (x > 0.25f) 
				tutorial_wasdState |= 4;
			if (x < -0.25f) 
				tutorial_wasdState |= 8;
			// Needs two distinct directions. For example, W then D gives 1|4 = 5, with two bits
			// set; holding W alone never completes the step.
			complete = Utils.CountBits(tutorial_wasdState) >= 2;
		} else if (tutorialType == USE_MOUSE) {
			// Adds up absolute mouse motion on both axes, weighted by frame time, until the total
			// passes 0.7.
			tutorial_mouseMovement += Mathf.Abs(Input.GetAxisRaw("Mouse X"))*Time.deltaTime;
			tutorial_mouseMovement += Mathf.Abs(Input.GetAxisRaw("Mouse Y"))*Time.deltaTime;
			
			complete = tutorial_mouseMovement > 0.7f;
		} else if (tutorialType == USE_LMB) {
			complete = Input.GetButton("Fire1");
		} else if (tutorialType == USE_RMB) {
			complete = Input.GetButton("Fire2");
		} else if (tutorialType == USE_RELOAD) {
			complete = Input.GetKey("r");
		} else if (tutorialType == USE_SWITCH) {
			FLSystem.allowWeaponSwitch = true;
			complete = Input.GetAxis("Mouse ScrollWheel") != 0;
		} else if (tutorialType == USE_JUMP) {
			complete = Input.GetButton("Jump");
		} else if (tutorialType == WAIT_5) {
			// Completes once the 5 second message starts fading out by itself.
			complete = tutorialMessage.IsFadingOut();
		} else if (tutorialType == APPROACH_TENT) {
			Transform tentTransform = FLHUD.GetInstance().tentTransform;
			// A missing tent also counts as done; otherwise the player must come within 30 units
			// horizontally.
			complete = (!tentTransform || Utils.GetHorizontalDistance(FLSystem.GetInstance().GetPlayer().transform, tentTransform) < 30.0f);
		} else if (tutorialType == USE_TENT) {
			TentScript tent = FLHUD.GetInstance().GetTentScript();
			// Done when the tent is gone or reports that it can no longer be used.
			complete = (!tent || !tent.CanUse());
		} else if (tutorialType == PICKUP_AMMO) {
			TentScript tentScript = FLHUD.GetInstance().GetTentScript();
			complete = !tentScript.GetPickup(PickupType.Ammo);
		} else if (tutorialType == PICKUP_TOOLBOX) {
			TentScript tentScript = FLHUD.GetInstance().GetTentScript();
			complete = !tentScript.GetPickup(PickupType.Repair);
		} else if (tutorialType == TRIGGER_WAVE_1) {
			WaveSpawner ws = WaveSpawner.GetInstance();
			if (ws) {
				// On wave 0 the pistol's body damage is zeroed and the next wave starts. On wave 1
				// the step completes once GetWave returns null, and the configured damage is
				// restored.
				int waveIndex = ws.GetWaveIndex();
				Weapon weapon = GetPistol();
				if (waveIndex == 0) {
					// no chance to kill the first wave..
					weapon.bulletDamage = 0;
					ws.NextWave();
				} else if (waveIndex == 1) {
					if (ws.GetWave() == null) {
						weapon.bulletDamage = FLSystem.playerDamagePistol;
						complete = true;
					}
				}
			}
		} else if (tutorialType == TRIGGER_WAVE_2) {
			WaveSpawner ws = WaveSpawner.GetInstance();
			if (ws) {
				int waveIndex = ws.GetWaveIndex();
				Weapon weapon = GetPistol();
				// Same pattern one wave later, but headshot damage is zeroed too until GetWave
				// returns null on wave 2.
				if (waveIndex == 1) {
					weapon.bulletDamage = 0;
					weapon.headshotDamage = 0;
					ws.NextWave();
				} else if (waveIndex == 2) {
					if (ws.GetWave() == null) {
						weapon.bulletDamage = FLSystem.playerDamagePistol;
						weapon.headshotDamage = FLSystem.playerDamagePistolHeadshot;
						complete = true;
					}
				}
			}
		}
		
		if (complete)
			StartCoroutine(NextTutorial());
	}

	/// <summary>
	/// Starts from both Start and Update. Holding the index at -1 through the wait keeps Update
	/// from completing the same step again and starting a second transition.
	/// </summary>
	private IEnumerator NextTutorial() {
		int oldIndex = tutorialIndex;
		tutorialIndex = -1;  // never show messages while fading..
		if (tutorialMessage) {
			tutorialMessage.FadeOut(0.5f);
			// Waits one second, longer than the 0.5 second fade, before the next message appears.
			yield return new WaitForSeconds(1.0f);
		}
		
		tutorialIndex = oldIndex + 1;
		if (tutorialIndex < tutorialDefinitions.Length) {
			object[] tutorialDef = tutorialDefinitions[tutorialIndex];
			int tutorialType = (int)tutorialDef[0];
			object tutorialMessageText = tutorialDef[1];
			
			// WAIT_5 steps pass 5 as the message duration and the others pass -1. WAIT_5
			// completion depends on this message fading out.
			tutorialMessage = FLSystem.GetInstance().ShowMessage((string)tutorialMessageText, tutorialType == WAIT_5 ? 5 : -1);
		} else {
			// After the last step the session ends and the Menu level loads, with
			// Persistent.ingameMenu set to MENUSTART_DIFFMENU.
			tutorialIndex = -1;
			tutorialMessage = null;
			FLSystem.GetInstance().Terminate();
			Persistent.ingameMenu = Persistent.MENUSTART_DIFFMENU;
			Application.LoadLevel("Menu");
		}
	}	
}
