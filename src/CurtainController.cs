/*
 * Drives a curtain overlay that persists across scene loads and is seen through its own camera.
 * Show snaps it shut at once. ScrollCurtainIn slides it shut over a given time, and
 * ScrollCurtainOut slides it open and then deactivates the curtain objects. After each load of a
 * scene past index 1, other than "freeMemory", it opens by itself. The camera's local x carries
 * the slide: 0 when shut, -301.54 when open. _isShowing records whether the curtain covers the
 * screen.
 */
using UnityEngine;
using System.Collections;

public class CurtainController : MonoBehaviour {
	
	public Animation[] curtainAnims;
	public Camera curtainCam;
	public SpriteRenderer loadingIconStethoscope;
	public AudioClip sfxCurtainOpen;
	public AudioClip sfxCurtainClose;


	private bool _isShowing = false;
	public bool isShowing {
		get {
			return this._isShowing;
		}
	}
	
	
	
	protected static CurtainController _instance;
	public static CurtainController instance {
		get {
			if(_instance == null) {
				_instance = FindObjectOfType( typeof( CurtainController ) ) as CurtainController;
				if( _instance == null ) {
					Debug.Log( "Warning: there should always be an instance of CurtainController in the scene." );
				}
			}
			
			return _instance;
		}
	}
	
	// Called when the script is first run in the scene:
	void Start() {
		// Any copy that is not the cached instance destroys itself, so only one curtain persists
		// through DontDestroyOnLoad.
		if( instance != null && instance != this ) {
			Destroy( gameObject );
			return;
		}
		
		for (int i = 0; i < curtainAnims.Length; i++) {
			var curtainAnim = curtainAnims[i];
			curtainAnim.gameObject.SetActive(true);
		}
		
		
		DontDestroyOnLoad( gameObject );
	}

	
	
	public void Show ( bool loadingIcon = false ) {
		curtainCam.gameObject.SetActive(true);
		for (int i = 0; i < curtainAnims.Length; i++) {
			var curtainAnim = curtainAnims[i];
			curtainAnim.gameObject.SetActive(true);
			
			// Rewind then Sample applies each clip's first frame at once, and Stop keeps it from
			// advancing, so the curtain appears in place with no animation.
			curtainAnim.Rewind();
			curtainAnim.Sample();
			curtainAnim.Stop();
			// Also halts any slide coroutine or camera tween that could move the camera away after
			// the snap.
			StopAllCoroutines();
			iTween.Stop(curtainCam.gameObject);
			curtainAnim.gameObject.SetActive(true);
			
			
			
		}
		_isShowing = true;
		curtainCam.gameObject.transform.localPosition = new Vector3(0f, curtainCam.transform.localPosition.y, -10f);
		
		loadingIconStethoscope.gameObject.SetActive(loadingIcon);
	}
	
	public void ScrollCurtainOut(float time) {
		for (int i = 0; i < curtainAnims.Length; i++) {
			var curtainAnim = curtainAnims[i];
			curtainAnim.gameObject.SetActive(true);
			iTween.Stop(curtainCam.gameObject);
			curtainCam.gameObject.transform.localPosition = new Vector3(0f, curtainCam.transform.localPosition.y, -10f);
		}
		StopAllCoroutines();
		CancelInvoke();
		// Started by name because StopCoroutine(string) in the close coroutine only stops
		// coroutines started this way, and the reverse holds too.
		StartCoroutine("ScrollCurtainOutCoroutine",time);
	}
	
	IEnumerator ScrollCurtainOutCoroutine ( float time ) {
		loadingIconStethoscope.gameObject.SetActive(false);
		
		StopCoroutine("ScrollCurtainInCoroutine");
		
		for (int i = 0; i < curtainAnims.Length; i++) {
			var curtainAnim = curtainAnims[i];
			curtainAnim.gameObject.SetActive(true);
			curtainAnim.CrossFade("curtainDeformWhileMovingOut");
		}
		
		Handheld.StopActivityIndicator();
		
		if(_isShowing) {
			// The opening sound plays only if the curtain was covering the screen.
			AudioSourceTypeUtils.PlayOneShotControlled(AudioManager.instance.source,sfxCurtainOpen);
		}
		
		// The slide ends 0.1 s before time; for example, a time of 0.525 gives a 0.425 s tween.
		GettableComponent<PositionTweenable>.Get(curtainCam.gameObject).TweenXYPosition(new Vector2(-301.54f, curtainCam.transform.localPosition.y + 0f), time - 0.1f, 0, iTween.EaseType.easeOutQuad, iTween.LoopType.none,false);
		
		
		// The objects stay active 1.1 s past time before being hidden; a time of 0.525 gives 1.625
		// s.
		yield return new WaitForSeconds(time + 1.1f);
		_isShowing = false;
		
		for (int i = 0; i < curtainAnims.Length; i++) {
			var curtainAnim = curtainAnims[i];
			curtainAnim.gameObject.SetActive(false);
		}
	}
	
	public void ScrollCurtainIn(float time) {
		curtainCam.gameObject.SetActive(true);
		iTween.Stop(curtainCam.gameObject);
		StopAllCoroutines ();
		CancelInvoke();
		StartCoroutine("ScrollCurtainInCoroutine",time);
	}
	
	IEnumerator ScrollCurtainInCoroutine ( float time ) {
		StopCoroutine("ScrollCurtainOutCoroutine");
		
		for (int i = 0; i < curtainAnims.Length; i++) {
			var curtainAnim = curtainAnims[i];
			curtainAnim.CrossFade("curtainDeformWhileMovingIn");
			curtainAnim.gameObject.SetActive(true);
		}
		
		
		
		_isShowing = true;
		AudioSourceTypeUtils.PlayOneShotControlled(AudioManager.instance.source,sfxCurtainClose);
		// The tween lasts time minus 0.4 s, with a 0.1 s floor: a time of 1 gives 0.6 s, and a
		// time of 0.3 gives 0.1 s.
		GettableComponent<PositionTweenable>.Get(curtainCam.gameObject).TweenXYPosition(new Vector2(-0.02f, curtainCam.transform.localPosition.y + 0f), Mathf.Max(0.1f,time - 0.4f), 0, iTween.EaseType.easeOutQuad, iTween.LoopType.none,false);
		
		yield return new WaitForSeconds(time);
		
		loadingIconStethoscope.gameObject.SetActive(true);
		// After the wait, the camera is snapped exactly to x 0 rather than the tween's -0.02.
		iTween.Stop(curtainCam.gameObject);
		curtainCam.gameObject.transform.localPosition = new Vector3(0f, curtainCam.transform.localPosition.y, -10f);
		
		yield return new WaitForSeconds(0.1f);
	}
	
	
	void OnLevelWasLoaded() {
		// Skips the first two scene indices and the scene named "freeMemory". In any other scene,
		// the camera is snapped shut and then the curtain opens over 0.525 s.
		if(Application.loadedLevel > 1 && Application.loadedLevelName != "freeMemory") {
			iTween.Stop(curtainCam.gameObject);
			curtainCam.gameObject.transform.localPosition = new Vector3(0f, curtainCam.transform.localPosition.y, -10f);
			ScrollCurtainOut(0.525f);
		}
	}
}
