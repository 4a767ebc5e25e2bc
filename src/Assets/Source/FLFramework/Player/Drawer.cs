using System;
using UnityEngine;

// Draws pieces of one atlas texture, and text, at a cursor (FLHUD, Persistent).
// Sizes and cursor moves are in reference units of a 1024 pixel high screen.
[Serializable]
public class Drawer
{
	// which point of the drawn rect the cursor is
	public static int ALIGN_TOPLEFT = 0;
	public static int ALIGN_TOPCENTER = 1;
	public static int ALIGN_TOPRIGHT = 2;
	public static int ALIGN_CENTERLEFT = 3;
	public static int ALIGN_CENTER = 4;
	public static int ALIGN_CENTERRIGHT = 5;
	public static int ALIGN_BOTTOMLEFT = 6;
	public static int ALIGN_BOTTOMCENTER = 7;
	public static int ALIGN_BOTTOMRIGHT = 8;
	// bit flags, mirror the texture coordinates
	public static int FLIP_NONE = 0;
	public static int FLIP_X = 1;
	public static int FLIP_Y = 2;
	public Color color = Color.white;
	public Color textColor = Color.white;
	private Texture texture;
	private Vector2 cursor = Vector2.zero;
	private Rect lastRect = new Rect(0, 0, 0, 0);

	public Drawer(Texture texture)
	{
		this.texture = texture;
	}
	public void SetColor(Color color)
	{
		this.color = color;
	}
	public void SetTexture(Texture texture)
	{
		this.texture = texture;
	}
	public void SetCursor(Vector2 screen)
	{
		cursor = screen;
	}
	public void MoveCursor(Vector2 delta)
	{
		cursor += (Screen.height / Persistent.magicScale) * delta;
	}
	public void Advance(float fx, float fy)
	{
		cursor = new Vector2(lastRect.x + fx * lastRect.width, lastRect.y + fy * lastRect.height);
	}
	public Rect Draw(Rect atlasPixels, int align)
	{
		return Draw(atlasPixels, new Vector2(atlasPixels.width, atlasPixels.height), align, FLIP_NONE);
	}
	public Rect Draw(Rect atlasPixels, int align, int flip)
	{
		return Draw(atlasPixels, new Vector2(atlasPixels.width, atlasPixels.height), align, flip);
	}
	public Rect Draw(Rect atlasPixels, Vector2 size, int align)
	{
		return Draw(atlasPixels, size, align, FLIP_NONE);
	}
	public Rect Draw(Rect atlasPixels, Vector2 size, int align, int flip)
	{
		lastRect = GetAlignedRect((Screen.height / Persistent.magicScale) * size, align);
		// atlas pixels to UVs, v counted from the top as in Utils.UVRect1024
		Rect uvRect = new Rect(atlasPixels.x / texture.width, 1.0f - (atlasPixels.y + atlasPixels.height) / texture.height, atlasPixels.width / texture.width, atlasPixels.height / texture.height);
		if ((flip & FLIP_X) != 0)
		{
			uvRect.x += uvRect.width;
			uvRect.width = -uvRect.width;
		}
		if ((flip & FLIP_Y) != 0)
		{
			uvRect.y += uvRect.height;
			uvRect.height = -uvRect.height;
		}
		Graphics.DrawTexture(lastRect, texture, uvRect, 0, 0, 0, 0, color);
		return lastRect;
	}
	public void DrawText(string text, int align)
	{
		GUIStyle style = GUI.skin.GetStyle("Label");
		lastRect = GetAlignedRect(style.CalcSize(new GUIContent(text)), align);
		Color oldColor = GUI.color;
		GUI.color = textColor;
		GUI.Label(lastRect, text, style);
		GUI.color = oldColor;
	}
	// screen rect of that size with the cursor at the align point (column align % 3, row align / 3)
	private Rect GetAlignedRect(Vector2 size, int align)
	{
		return new Rect(cursor.x - 0.5f * (align % 3) * size.x, cursor.y - 0.5f * (align / 3) * size.y, size.x, size.y);
	}
}
