/*
 * Shows a popup panel by activating it and scaling its content up from zero, and hides it by
 * deactivating it.
 */
using UnityEngine;

public class ControllerShowablePanel : MonoBehaviour {

	public GameObject mainPanelGO;
	public GameObject popupGO;

	private Vector3 origScale;

	public bool resetScrollViews = true;

	void Start() {
		Hide();
		origScale = popupGO.transform.localScale;
	}

	public void Show() {

		popupGO.transform.localScale = Vector3.zero;
		mainPanelGO.SetActive(true);
		
		// Ignores time scale, so the pop-in still plays while the web view has paused the game.
		iTween.ScaleTo(popupGO, iTween.Hash("scale",origScale,"time",0.15f,"ignoretimescale",true,"easetype",iTween.EaseType.linear));
		
		if(resetScrollViews) {
			UIScrollView[] scrollViews = mainPanelGO.GetComponentsInChildren<UIScrollView>(true);
			foreach(UIScrollView sv in scrollViews) {
				sv.ResetPosition();
			}
		}

	}
	
	public void Hide() {
		mainPanelGO.SetActive(false);
	}


}
