using UnityEngine;
using System.Collections;
using System.Collections.Generic;
/// <summary>
/// Llena este componente con una textura negra para provocar el fade
/// </summary>
public class FadeManager : MonoBehaviour {

	// FadeManager provides an automatic functionality in order to manage music while changing levels
	// you just need to set autoFadeMusicOut / autoFadeMusicIn and a musicToFade and if you need specific fadeAudioTime
	#region FadeManager-AUTO-MUSIC
	// if true, music will be automatically fade in on start
	public bool autoFadeMusicIn;
	// if true, music will be automatically fade out on fade out
	public bool autoFadeMusicOut = true;
	// element to fade audio time
	public float fadeAudioTime = 4;
	// based on Camera.main if not set
	public AudioSource musicToFade;
	#endregion
	
	public Texture2D fade;
	// singleton instance
	private static FadeManager _instance;
	
	// instance getter
	public static FadeManager instance
	{
		get { return _instance;}
	}

	/// <summary>
	/// If musicToFade was not assigned, the main camera's AudioSource is used, so music can fade
	/// without any wiring in the inspector.
	/// </summary>
	void Start() {
		if (musicToFade == null && Camera.main && Camera.main.GetComponent<AudioSource>()) {
			musicToFade = Camera.main.GetComponent<AudioSource>();
		}
		
		if (autoFadeMusicIn) {
			StartCoroutine(FadeAudio(fadeAudioTime, FadeDirection.In));
		}
	}
	/// <summary>
	/// Fade-out begins at the current volume and fade-in always begins at 0 and rises to 1. With
	/// timer 4, i grows by 0.25 per second, so the fade lasts about 4 seconds.
	/// </summary>
	public IEnumerator FadeAudio(float timer, FadeDirection fadeType , float delay =0){
		if (musicToFade == null && Camera.main && Camera.main.GetComponent<AudioSource>()) {
			musicToFade = Camera.main.GetComponent<AudioSource>();
		}
		if (musicToFade == null) {
			Debug.Log("set an AudioSource as musicToFade in FadeManager");
		} else {
			if (delay != 0) {
				yield return new WaitForSeconds(delay);
			}
			// Checked again after the delay, since the source may have been destroyed while
			// waiting.
			if (musicToFade != null) {
				float start = fadeType == FadeDirection.In ? 0.0f : musicToFade.volume;
				float end = fadeType == FadeDirection.In ? 1.0f : 0.0f;
				float i = 0.0f;
				float step = 1.0f/timer;
				// The loop stops only once i is past 1, so Lerp clamps the last frame to the end
				// volume.
				while (i <= 1.0f) {
					i += step * Time.deltaTime;
					Debug.Log("FadeAudio(),musicToFade:"+musicToFade+",targetValue:"+Mathf.Lerp(start, end, i));
					musicToFade.volume = Mathf.Lerp(start, end, i);
					yield return null;
				}
			}
		}
	}
	/// <summary>
	/// Singleton Awake
	/// </summary>
	void Awake()
	{
		_instance = this;
	} // Awake

	/**
	 * Will load a new scene with a fadeout en nextLevel number
	 * @param float delay - Delay of the fadeout 
	 * @param int nextLevel - Level to load (-1 = level 1)
	 */
	void instanceFadeOutToNextlevel(float delay,int nextLevel)
	{
		// While a load is running, later calls are ignored, which stops two loads and two camera
		// fades from stacking up.
		if(loading) {return;}
		loading = true;
		
		// Loading starts at once, hidden behind the fade. The scene is only activated once
		// NextLevel sets ready at the end of the 5 second fade.
		StartCoroutine(StartLoading(nextLevel));
		
		iTween.CameraFadeAdd(fade);
		iTween.CameraFadeTo (iTween.Hash ("amount", 1f, "time", 5f, "delay", delay, "oncompletetarget", gameObject, "oncomplete", "NextLevel"));
	} // instanceFadeOutToNextlevel()
	/**
	 * Will load a new scene with a fadeout en nextLevel number
	 * @param float delay - Delay of the fadeout 
	 * @param string nextLevel - Name of the level to load
	 */
	private void instanceFadeOutToNextlevel(float delay, string nextLevel)
	{
		if(loading) {return;}
		loading = true;
		
		StartCoroutine(StartLoading(nextLevel));
		
		iTween.CameraFadeAdd(fade);
		iTween.CameraFadeTo (iTween.Hash ("amount", 1f, "time", 5f, "delay", delay, "oncompletetarget", gameObject, "oncomplete", "NextLevel"));
	}
	public void instanceFadeOut(float time, float delay = 0f)
	{
	 	iTween.CameraFadeAdd (fade);
		iTween.CameraFadeTo (iTween.Hash ("amount", 1f, "time", time, "delay", delay));
	}
	/**
	 * Fades the camera in from the fade texture
	 */
	private void instanceFadeIn(float time)
	{
		iTween.CameraFadeAdd (fade);
		iTween.CameraFadeFrom (iTween.Hash ("amount", 1f, "time", time));
	} // instanceFadeIn()
	
	// STATIC HELPERS -------------------------------------------------------------------
	
	/**
	 * Static helper method to perform the main function
	 */
	public static void FadeOutToNextlevel(float delay = 0, int nextLevel = -1)
	{
		if (instance != null) {
			if (instance.autoFadeMusicOut) {
				// The music fade is fixed at 5 seconds and uses the same delay, so it lines up
				// with the 5 second camera fade.
				instance.StartCoroutine(instance.FadeAudio(5,FadeDirection.Out,delay));
			}
			instance.instanceFadeOutToNextlevel(delay,nextLevel);
		} else {
			Debug.Log("instance missing");
		}
	}
	/**
	 * Static helper method to perform the main function
	 */
	public static void FadeOutToNextlevel(float delay , string nextLevel) {
		if (instance != null) {
			if (instance.autoFadeMusicOut) {
				instance.StartCoroutine(instance.FadeAudio(5,FadeDirection.Out,delay));
			}
			instance.instanceFadeOutToNextlevel(delay,nextLevel);
		} else {
			Debug.Log("instance missing");
		}
	}
	
	/**
	 * Static helper method to perform the main function
	 */
	public static void FadeIn(float time = 3)
	{
		if (instance != null) {
			instance.instanceFadeIn(time);
		} else {
			Debug.Log("instance missing");
		}
	} // FadeIn()
	
	// END STATIC HELPERS ---------------------------------------------------------------
	void NextLevel()
	{
		// This is called by iTween when the camera fade finishes, and it releases the scene
		// activation held back in StartLoading.
		ready = true;
	}

	public enum FadeDirection {
		In,
		Out
	}
	private bool loading;
	private bool ready;

	IEnumerator StartLoading(int nextLevel) {
		int levelToLoad;
		// A value of -1 means level 1.
		if (nextLevel == -1) {
			levelToLoad= 1;
		} else {
			levelToLoad = nextLevel;
		}
		Debug.Log("Start loading level "+levelToLoad);
		yield return new WaitForSeconds(1);
		AsyncOperation status = Application.LoadLevelAsync(levelToLoad);
		// The loaded scene is held inactive until ready is true, so the screen is never swapped
		// before it has gone fully black.
		status.allowSceneActivation = false;
		while (!ready) {
			yield return new WaitForSeconds(0.5f);
		}
		// ready and loading are reset here so a later fade-out can start a new load.
		ready = false;
		Debug.Log("Allow Scene Activation");
		status.allowSceneActivation = true;
		loading = false;
		yield return status;
	}
	IEnumerator StartLoading(string nextLevel) {
		Debug.Log("Start loading level "+nextLevel);
		yield return new WaitForSeconds(1);
		AsyncOperation status = Application.LoadLevelAsync(nextLevel);
		status.allowSceneActivation = false;
		while (!ready) {
			yield return new WaitForSeconds(0.5f);
		}
		ready = false;
		Debug.Log("Allow Scene Activation");
		status.allowSceneActivation = true;
		loading = false;
		yield return status;
	}
} // FadeManager
