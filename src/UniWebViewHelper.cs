/*
 * Static properties that return Unity's current screen height and width in pixels, read fresh on
 * each access with no caching.
 */
using UnityEngine;

public class UniWebViewHelper {
	/// <summary>
	/// Universal way to get the size of screen height.
	/// </summary>
	/// <value>The height of the screen.</value>
	public static int screenHeight {
		get {
			return Screen.height;
			}
		}

	/// <summary>
	/// Universal way to get the size of screen width.
	/// </summary>
	/// <value>The width of the screen.</value>
	public static int screenWidth {
		get {
			return Screen.width;
			}
		}
}
