/*
 * Update clears the debug text each frame; LateUpdate then appends this bone's local X under its
 * grandparent's name and logs values outside -10..-1.
 */
using UnityEngine;

[System.Serializable]
public class ShowBoneXTransform : MonoBehaviour {
	public void Update () {
		GameObject.Find("/DebugText").guiText.text = "";
	}

	public void LateUpdate () {
		string name = transform.parent.parent.name;
		float localX = transform.localPosition.x;
		GameObject.Find("/DebugText").guiText.text += "\n" + name +": "+ localX;
		if( localX < -10  || localX > -1 )
			Debug.Log("out of bound: "+ name +" -> "+ localX);
	}
}
