/*
 * Keeps a transform pinned to a screen-relative point. Start picks the camera, falling back to the
 * main camera, and starts a coroutine that resolves the anchor once. The coroutine then converts
 * the anchor to world space on every frame, with the transform ExecuteInEditMode.
 */
using UnityEngine;
using System.Collections;
 
/*
 * Anchor Postion
*/
[ExecuteInEditMode]
public class TairAnchor: MonoBehaviour {
	
	public Transform trans;
	public AnchorPostion anchorPosition;
	public float offsetX;
	public float offsetY;
	public Camera anchor_camera;

	private float x = 0;
	private float y = 0;
	public enum AnchorPostion {
		Top,
		TopLeft,
		TopRight,
		Mid,
		MidLeft,
		MidRight,
		Bot,
		BotLeft,
		BotRight
	}

	public int layer = 1;

	void Start () {
		trans = transform;
		if (!anchor_camera) {
			anchor_camera = Camera.main;
		}
		StartCoroutine(UpdateAnchor());
	}

	/// <summary>
	/// The anchor preset is read once, so changing anchorPosition later needs another call to
	/// UpdateAnchorPosition. Offsets and screen size are read on every frame.
	/// </summary>
	IEnumerator UpdateAnchor() {
		UpdateAnchorPosition();
		while(true) {
			// Example: TopRight with offsetX -5 on a 1000-pixel-wide screen gives 950 pixels;
			// layer is the distance from the camera.
			trans.position = anchor_camera.ScreenToWorldPoint(new Vector3((x + offsetX) / 100 * Screen.width,
				(y + offsetY) / 100 * Screen.height, layer));
			yield return 0;
		}
	}

	/// <summary>
	/// Sets x and y as percentages of screen width and height, measured from the bottom-left
	/// corner.
	/// </summary>
	public void UpdateAnchorPosition() {
		switch (anchorPosition) {
			case AnchorPostion.Top:
				x = 50f;
				y = 100f;
				break;
			case AnchorPostion.TopLeft:
				x = 00f;
				y = 100f;
				break;
			case AnchorPostion.TopRight:
				x = 100f;
				y = 100f;
				break;
			case AnchorPostion.Mid:
				x = 50f;
				y = 50f;
				break;
			case AnchorPostion.MidLeft:
				x = 00f;
				y = 50f;
				break;
			case AnchorPostion.MidRight:
				x = 100f;
				y = 50f;
				break;
			case AnchorPostion.Bot:
				x = 50f;
				y = 00f;
				break;
			case AnchorPostion.BotLeft:
				x = 00f;
				y = 00f;
				break;
			case AnchorPostion.BotRight:
				x = 100f;
				y = 00f;
				break;
		}
	}
}
