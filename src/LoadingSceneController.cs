/*
 * Shows a loading bar while the next scene in build order loads in the background with activation
 * held back, then shows a play button that opens the mode selection screen. The new scene
 * activates only when that screen calls GoToGame after a mode is chosen.
 */
using UnityEngine;
using System.Collections;

public class LoadingSceneController : MonoBehaviour {

	public enum State {
		Loading,
		Play,
		ModeSelection,
		UnlockScreen,
		Unlocked
	}
	public State currentState;

	public GameObject loadingContainer;
	public GameObject loadingBar;
	public GameObject playButton;
	AsyncOperation asyncOp;

	public GameObject[] toDisableOnUnlockScreen;

	IEnumerator Start () {
		currentState = State.Loading;
		loadingContainer.gameObject.transform.parent.gameObject.SetActive (true);
		loadingContainer.gameObject.SetActive(true);
		playButton.SetActive(false);
		loadingBar.transform.localScale = new Vector3(0.1f, 1f, 1f);
		asyncOp = Application.LoadLevelAsync(Application.loadedLevel + 1);
		asyncOp.allowSceneActivation = false;
		// With activation off, the load stops at 0.9 progress and never finishes, so this yield
		// resumes only after GoToGame allows activation.
		yield return asyncOp;
		loadingBar.transform.localScale = new Vector3(1f, 1f, 1f);
		asyncOp.allowSceneActivation = true;
	}

	void Update () {
		if (currentState != State.Loading) return;
		// Starting from 0.1, the bar grows by 0.3 per second, so it fills in about three seconds
		// even if loading is slower.
		loadingBar.transform.localScale = new Vector3(Mathf.Min(1f, loadingBar.transform.localScale.x + Time.deltaTime*0.3f), 1f, 1f);
		// Either a full bar or a load at 0.9 progress ends the loading phase, whichever comes
		// first.
		if (loadingBar.transform.localScale.x >= 1f || (asyncOp != null && asyncOp.progress >= 0.9f) ) {
			loadingBar.transform.localScale = new Vector3(1f, 1f, 1f);
			playButton.GetOrAddComponent<EventListener>().onClick += OnPlayButtonClicked;
			playButton.SetActive(true);
			// Leaving Loading makes Update return early, so the click handler is attached only
			// once.
			currentState = State.Play;
			loadingContainer.gameObject.SetActive(false);
		}
	}

	void OnPlayButtonClicked () {
		if (UnlockScreen.gameUnlocked) {
			foreach(GameObject g in toDisableOnUnlockScreen) {
				g.SetActive(false);
			}
			StartCoroutine(ModeSelectionScreen.instance.GoToScreen(GoToGame));
		} else {
			foreach(GameObject g in toDisableOnUnlockScreen) {
				g.SetActive(false);
			}
			StartCoroutine(ModeSelectionScreen.instance.GoToScreen(GoToGame));	
		}
	}
	
	void GoToGame () {
		asyncOp.allowSceneActivation = true;
	}
}
