using UnityEngine;

[ExecuteInEditMode]
/// <summary>
/// Some GUI component to draw the logo on screen
/// </summary>
public class LogoGUI : MonoBehaviour {

	public Texture2D texture = null;
		
	public Vector2 pos;
	public float height;

	void OnGUI () {
		
		if (texture != null) {
			
			// pos is measured back from the bottom-right corner; width keeps the aspect ratio,
			// e.g. 256x128 texture at height 50 is 100 wide.
			Rect pos_dimensions = new Rect(Screen.width - pos.x, Screen.height - pos.y, height * texture.width / texture.height, height);
			
			GUI.DrawTexture(pos_dimensions, texture);
		}
	}
}
