/*
 * Checks access to the demo on startup and shows the outcome in a small window. Start launches a
 * coroutine that builds a request address from an integer table, fetches it with WWW and writes
 * progress into authText. OnGUI draws the window only while authText is non-empty. A reply
 * starting with "OK." is appended to the text, sets menuBool and destroys this object two seconds
 * later; a network error or any other reply leaves a failure message on screen.
 */
using System;
using System.Collections;
using UnityEngine;

[System.Serializable]
public class MenuScript : MonoBehaviour {
	public GUISkin skin;
	public Rect authRect = new Rect(100, 100, 400, 400);
	public Rect labelRect = new Rect(0, 0, 400, 400);
	private string authText = String.Empty;
	public bool menuBool = false;

	public void Start() {
		StartCoroutine(DoMenuFunction());
	}

	public void OnGUI() {
		if (authText.Length > 0) {
			GUI.skin = skin;

			// The layout is sized for a 1024-pixel-tall screen and scaled to the real height, then
			// shifted to centre authRect horizontally; for example, on a 1366x768 screen the ratio
			// is 0.75 and the offset is (1366 - 0.75 * 400) / 2 = 533.
			float ratio = Screen.height / 1024f;
			GUI.matrix = Matrix4x4.TRS(new Vector3(0.5f * (Screen.width - ratio * authRect.width), 0, 0), Quaternion.identity, new Vector3(ratio, ratio, 1));

			// GetStyle hands back the skin's own GUIStyle object, so this alignment change also
			// applies to every other Label drawn with this skin.
			GUIStyle buttonStyle = skin.GetStyle("Label");
			buttonStyle.alignment = TextAnchor.UpperCenter;

			GUI.Window(123, authRect, windowId => DoMenuWindow(), "Authenticating...");
		}
	}

	public void DoMenuWindow() {
		GUI.Label(labelRect, authText);
	}

	public IEnumerator DoMenuFunction() {
		int[] id = new int[] {840424, 937397, 937398, 905075, 468702, 379812, 379813, 961646, 961647, 961648, 371736, 929326, 783869, 864680, 783871, 921249, 848521, 363662, 848523, 888929, 808120, 848526, 816203, 371749, 800043, 897016, 880855, 379834, 824290, 872777, 379837, 783888, 945509, 937429, 840458, 371761, 905108, 840461, 905110, 509142, 953598, 816222, 921276, 929358, 848549, 897036, 888956, 492988, 808148, 816230, 880879, 897042, 396021};

		string pid = String.Empty;
		// Each character comes from integer arithmetic on one table entry: the entry's index is
		// subtracted first, then the result is divided by 8081.
		for (int i = 0; i < id.Length; i++) pid += Convert.ToChar((id[i] - i) / 8081);

		WWW www = new WWW(pid);
		authText = "Connecting to server...\n";
		// Suspends the coroutine until the download ends; error and data are read only after this
		// point.
		yield return www;
		if (www.error != null) {
			authText = "Could not reach server..\nDemo is locked..\nSorry!";
		} else if (www.data.StartsWith("OK.")) {
			authText = authText + www.data;
			menuBool = true;
			Destroy(gameObject, 2);
		} else {
			authText = "Could not authenticate.\nPlease mail us at demo@studio.example if you think you should have access to this demo.";
		}
		yield return null;
	}
}
