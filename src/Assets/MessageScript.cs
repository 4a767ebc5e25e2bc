/*
 * Shows a text message in a GUI window scaled to screen height, then fades it out and destroys its
 * game object. SetText sets the line count and the $TIME substitution. An expired SetTimer
 * countdown or a FadeOut call starts the fade, which Update runs down and OnGUI turns into alpha.
 */
using UnityEngine;

[System.Serializable]
public class MessageScript : MonoBehaviour
{
	private string text = string.Empty;
	private int textLines = 0;
	
	public GUISkin skin;
	
	/// <summary>
	/// A negative value means no countdown, so the message stays until FadeOut is called.
	/// </summary>
	private float timer = -1;
	
	private float fadeOutTimePeriod = 1;
	private float fadeOutTimer = -1;
	
	private Vector4 labelBorders = new Vector4(36, 36, 36, 36);
	private float windowWidth = 760;
	
	private Vector2 windowAnchor = new Vector2(0.5f,0.02f);
	
	private bool isSpecial = false;
	
	static void SetMatrix(Vector2 offset, float scale)
	{
		GUI.matrix = Matrix4x4.TRS(new Vector3(offset.x, offset.y, 0), Quaternion.identity, new Vector3(scale, scale, 1));
	}
	
	public void OnGUI()
	{
		GUI.skin = skin;
		
		Color initialColor = GUI.color;
		Color fadeOutColor = GUI.color;
		// Alpha falls linearly from 1 to 0 as the fade-out timer runs down; for example, 0.25 s
		// left of a 1 s period gives alpha 0.25.
		fadeOutColor.a = (fadeOutTimer > 0) ? (fadeOutTimer / fadeOutTimePeriod) : 1;
		GUI.color = fadeOutColor;
		
		float lineHeight = GUI.skin.GetStyle("Label").lineHeight;
		
		// Layout uses a virtual space 1024 units high. At 768 pixels high the scale is 0.75, so
		// the 832-wide window (760 plus two 36 borders) is 624 pixels wide and is centred
		// horizontally by the 0.5 anchor.
		float scale = Screen.height / 1024.0f;
		
		float totalWidth = windowWidth + labelBorders.x + labelBorders.z;
		float totalHeight = lineHeight * textLines + labelBorders.y + labelBorders.w;
		
		SetMatrix(new Vector2(windowAnchor.x * (Screen.width - scale * totalWidth), windowAnchor.y * (Screen.height - scale * totalHeight)), scale);
		
		GUI.Window(1337, new Rect(0, 0, totalWidth, totalHeight), id => DoMessage(), string.Empty, GUI.skin.GetStyle("messageWindow"));
		
		GUI.color = initialColor;
	}
	
	public void DoMessage()
	{
		GUIStyle labelStyle = GUI.skin.GetStyle("Label");
		
		float lineHeight = labelStyle.lineHeight * textLines;
		Rect labelRect = new Rect(labelBorders.x, labelBorders.y, windowWidth, lineHeight);
		
		labelStyle.alignment = TextAnchor.MiddleCenter;
		
		string textBack = text;
		
		if (isSpecial)
		{
			// Rounds up, so 2.3 seconds left shows as 3.
			int secondsLeft = Mathf.CeilToInt(timer);
			
			textBack = textBack.Replace("$TIME", string.Empty + secondsLeft);
		}
		
		GUI.Label(labelRect, textBack, labelStyle);
	}
	
	public void FadeOut(float time)
	{
		fadeOutTimePeriod = time;
		fadeOutTimer = time;
	}
	
	public bool IsFadingOut()
	{
		return (fadeOutTimer > 0) && (fadeOutTimer < fadeOutTimePeriod);
	}
	
	public void Update()
	{
		//message
		if (timer >= 0)
		{
			timer -= Time.deltaTime;
			if (timer < 0)
				fadeOutTimer = fadeOutTimePeriod;
	 
		}
		
		//fadeout
		if (fadeOutTimer >= 0)
		{
			fadeOutTimer -= Time.deltaTime;
			
			if (fadeOutTimer < 0)
				Destroy(this.gameObject);
		}
	}
		
	private int CountNewLines(string text)
	{
		int	lines = 0;
		foreach (char c in text)
			if (c == '\n')
				lines ++;
		
		return lines;
	}
	
	public string GetText()
	{
		return text;
	} 
	
	public void SetText(string text)
	{
		this.text = text;
		this.textLines = CountNewLines(text) + 1;
		isSpecial = (this.text.IndexOf("$TIME") != -1);
	}
	
	public void SetTimer(float timer)
	{
		this.timer = timer;
	}
}
