/*
 * Keeps one glow highlighted among sibling items. A click hides the glow under every
 * GlowController below the grandparent and then shows this one. At Start the glow is lit when the
 * parent sprite's name equals the localized Language_icon value.
 */
using UnityEngine;

public class GlowController : MonoBehaviour {
	private GameObject _glow;
	public GameObject glow {
		get {
			if (_glow == null) {
				// Looked up once and cached.
				_glow = transform.parent.FindChild("glow").gameObject;
			}
			
			return _glow;
		}
	}

	void OnClick() {
		foreach (GlowController controller in transform.parent.parent.GetComponentsInChildren<GlowController>()) {
			controller.glow.SetActive(false);
		}
		
		glow.SetActive(true);
	}
	
	// Use this for initialization
	void Start () {
		bool activate = transform.parent.GetComponent<UISprite>().spriteName == Localization.Get("Language_icon", true);
		glow.SetActive(activate);
	}
}
