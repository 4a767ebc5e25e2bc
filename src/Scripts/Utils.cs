/*
 * Static helpers for walking the hierarchy, copying transforms, polling input, measuring distance
 * and converting texture rectangles, used across the game.
 */
using System;
using UnityEngine;

[Serializable]
public class Utils : MonoBehaviour {
	/// <summary>
	/// Throws instead of returning null, so callers can use the result directly.
	/// </summary>
	public static Transform localFind(Transform transform, String name) {
		Transform tr = transform.Find(name);
		if (!tr) throw new Exception("Could not find "+name);
		return tr;
	}

	public static void setRender(Transform transform, String name, bool toggle ) {
		Transform tr = localFind(transform, name);
		setRender(tr, toggle);
	}

	/// <summary>
	/// Recurses through all descendants; an object without a renderer is skipped, but its children
	/// still change.
	/// </summary>
	public static void setRender(Transform obj, bool toggle) {
		if (obj.renderer) obj.renderer.enabled = toggle;

		foreach (Transform child in obj) {
			setRender(child, toggle);
		}
	}

	public static void SetEnabled(GameObject obj, bool toggle) {
		obj.active = toggle;

		foreach (Transform t in obj.transform) {
			SetEnabled(t.gameObject, toggle);
		}
	}

	public static void setLayer(GameObject obj, int layerID) {

		obj.layer = layerID;

		foreach (Transform t in obj.transform) {
			if (t.gameObject) setLayer(t.gameObject, layerID);
		}
	}

	public static bool ReloadButtonDown() {
		return Input.GetKey("r");
	}

	public static bool ShootButton() {
		return Input.GetButton("Fire1");
	}

	public static bool ShootButtonDown() {
		return Input.GetButtonDown("Fire1");
	}

	/// <summary>
	/// Returns -1, 0 or 1 from the wheel direction, and always 0 while FLSystem.allowWeaponSwitch
	/// is off.
	/// </summary>
	public static int SwitchWeaponWheel() {
		float switchDelta = Input.GetAxis("Mouse ScrollWheel");

		if (!FLSystem.allowWeaponSwitch) return 0;

		if (switchDelta==0) return 0;

		if (switchDelta<0) return -1;

		return 1;
	}

	public static void MakeIdentity (Transform transform) {
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		transform.localScale = Vector3.one;
	}

	public static void SetTransform (Transform dstTransform, Transform srcTransform) {
		dstTransform.position = srcTransform.position;
		dstTransform.rotation = srcTransform.rotation;
	}

	/// <summary>
	/// The source comes first here, the reverse of SetTransform. Each destination child is matched
	/// by name among the source's direct children, and an unmatched child keeps its pose. Only
	/// world position and rotation are copied.
	/// </summary>
	public static void CopyTransforms (Transform src, Transform dst) {
		dst.position = src.position;
		dst.rotation = src.rotation;

		foreach (Transform child in dst) {
			Transform corresponding = src.Find(child.name);
			if (corresponding) {
				CopyTransforms(corresponding, child);
			}
		}
	}

	public static float GetHorizontalDistance (Transform v1, Transform v2) {
		Vector3 diff = v2.position-v1.position;
		diff.y = 0;
		return diff.magnitude;
	}
	
	public static float GetHorizontalDistance(Vector3 p1, Vector3 p2) {
		Vector3 diff = p2-p1;
		diff.y = 0;
		return diff.magnitude;
	}

	/// <summary>
	/// Builds the path from the node up to the root, so a node two levels deep gives
	/// "/Root/Child/Node".
	/// </summary>
	public static string GetPath (Transform node) {
		string path = string.Empty;

		while (node) {
			path = "/" + node.name + path;
			node = node.parent;
		}

		return path;
	}

	/// <summary>
	/// Converts a pixel rectangle on a 1024 texture with a top-left origin into UV space with a
	/// bottom-left origin: x 0, y 0, width 512, height 256 gives (0, 0.75, 0.5, 0.25).
	/// </summary>
	public static Rect UVRect1024 (Rect rect) {
		float u = (1.0f/1024.0f);
		float v = (1.0f/1024.0f);

		return new Rect(u*rect.x, 1.0f-v*(rect.y+rect.height), u*rect.width, v*rect.height);
	}

	public static Rect UVRect1024 (int x, int y, int w, int h) {
		float u = (1.0f/1024.0f);
		float v = (1.0f/1024.0f);

		return new Rect(u*x, 1.0f-v*(y+h), u*w, v*h);
	}
	
	/// <summary>
	/// Each pass clears the lowest set bit, so 12 (1100) takes two passes and returns 2; a negative
	/// value counts its two's-complement bits.
	/// </summary>
	public static int CountBits (int x) {
		int count = 0;
		
		while (x!=0) {
			x = x & (x-1);
			count++;
		}
		
		return count;
	}
}
