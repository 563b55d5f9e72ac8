using UnityEngine;

/// <summary>
/// Progression everywhere scene, the shadow printed on the sand is managed through the widget FadeOnSettingsOpen
/// -Protection against Clicks : While the tray of "configuration" is opened, if you click on the sand, it seems to close the tray, whereas totally not
/// -Now, while the configuration panel is open, if we click on the sand, it implicitly close the tray as it is the case for the others scenes
/// </summary>    
[RequireComponent(typeof(UITexture))]
public class FadeOnSettingsOpen : MonoBehaviour {

	private AlphaTweenable _alphaTweenable;

	private AlphaTweenable alphaTweenable { get {
			if(_alphaTweenable == null) {
				_alphaTweenable = Utils.GetOrAddComponent<AlphaTweenable>(this);
			}
			
			return _alphaTweenable;
		}
	}

	public float targetAlpha = 0.7f;

	private UITexture _texture;

	private UITexture texture { get {
			if(_texture == null) {
				_texture = GetComponent<UITexture>();
			}
			
			return _texture;
		}
	}
	
	private Collider _collider;
	
	private Collider collider { get {
			if(_collider == null) {
				_collider = GetComponent<Collider>();
			}
			
			return _collider;
		}
	}
	

	void Start() {

		texture.color = Color.clear;
		collider.enabled = false;
		if(ControllerSettingsPanel.instance != null) {
			// Handlers are added once in Start and never removed.
			ControllerSettingsPanel.instance.OnTrayOpen += delegate {
				collider.enabled = true;
				texture.enabled = true;
				alphaTweenable.TweenAlpha(targetAlpha, 0.5f, 0, iTween.EaseType.linear);
			};
			
			ControllerSettingsPanel.instance.OnTrayClose += delegate {
				collider.enabled = false;
				alphaTweenable.TweenAlpha(0f, 0.5f, 0, iTween.EaseType.linear);
			};

			ControllerSettingsPanel.instance.OnTrayHide += delegate {
				collider.enabled = false;
				alphaTweenable.TweenAlpha(0f, 0.5f, 0, iTween.EaseType.linear);
			};

			// Dims again only if the tray is still open when shown again.
			ControllerSettingsPanel.instance.OnTrayShow += delegate {
				if(ControllerSettingsPanel.instance.settingsPanelIsOpen) {
					collider.enabled = true;
					texture.enabled = true;
					alphaTweenable.TweenAlpha(targetAlpha, 0.5f, 0, iTween.EaseType.linear);
				}
			};
		}
	}
}
