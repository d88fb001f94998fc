/*
 * Sets the system cursor to cursorTexture on Awake, hotspot at its centre.
 */
using UnityEngine;

public class SetCustomMouseCursor : MonoBehaviour
{
	public Texture2D cursorTexture;
	public CursorMode cursormode;
	void Awake()
	{
		Cursor.SetCursor(cursorTexture, new Vector2(cursorTexture.width/2, cursorTexture.height/2), cursormode);
	}
}
