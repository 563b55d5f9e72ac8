using UnityEngine;

public class ToyEmulator : MonoBehaviour
{
	public VowelsConstants.VowelToy eVowel;

	public GameObject hilight;

	ColorTweenable colorTweenable;

	void Awake()
	{
		colorTweenable = Utils.GetOrAddComponent<ColorTweenable>(this);
		InputManager.instance.OnVowelTriggered += HandleVowelTriggered;
	}

	void OnDestroy()
	{
		// Checked because the InputManager may be destroyed first when the scene unloads.
		if(InputManager.instance != null)
			InputManager.instance.OnVowelTriggered -= HandleVowelTriggered;
	}

	void HandleVowelTriggered(VowelsConstants.VowelToy vowel)
	{
		OnVowelTriggered(true, vowel);
	}
	
	void OnMouseDown()
	{
		if(InputManager.instance._eGameType == InputManager.eGAMETYPE.DOOR)
		{
			InputManager.instance.TriggerVowel(eVowel);
		}
		else if(InputManager.instance._eGameType == InputManager.eGAMETYPE.VACCUUM)
		{
			// Every toy emulator renders the press: passing false keeps the highlight and fade on
			// until the mouse is released; no timed reset is scheduled.
			foreach(ToyEmulator toy in FindObjectsOfType<ToyEmulator>())
				toy.EngagedRender(eVowel, false); //with infinite delay

			InputManager.inputEnabled = false;
		}
		
	}

	void OnMouseUp()
	{
		if(InputManager.instance._eGameType == InputManager.eGAMETYPE.VACCUUM)
		{
			foreach(ToyEmulator toy in FindObjectsOfType<ToyEmulator>())
				toy.DisengagedRender(eVowel);
		}
	}


	void OnVowelTriggered(bool engaged, VowelsConstants.VowelToy vowel)
	{
		// Calls from HandleVowelTriggered always pass true, so rendering always happens on that
		// path.
		if(!engaged)
			return;
		
		EngagedRender(vowel);
	}

	void EngagedRender(VowelsConstants.VowelToy vowel, bool limitedTime = true)
	{
		if(vowel == eVowel)
			Hilight(limitedTime);
		else
			FadeOut(limitedTime);
	}

	void DisengagedRender(VowelsConstants.VowelToy vowel)
	{
		if(vowel == eVowel)
			Unhilight();
		else
			FadeIn();
	}

	void Hilight(bool limitedTime = true)
	{
		hilight.SetActive(true);

		// The timed reset is invoked by name after five seconds; with limitedTime false, only
		// DisengagedRender turns the highlight off.
		if(limitedTime)
			Invoke("Unhilight", 5f);

	}

	void Unhilight()
	{
		hilight.SetActive(false);
	}
	
	void FadeOut(bool limitedTime = true)
	{
		float fadeTime = 0.8f;

		// Tweens to gray over 0.8 s; FadeIn tweens back to white with the same duration.
		colorTweenable.TweenColor(Color.gray, fadeTime, 0f, iTween.EaseType.linear);

		if(limitedTime)
			Invoke("FadeIn", 5f);
	}

	void FadeIn()
	{
		colorTweenable.TweenColor(Color.white, 0.8f, 0f, iTween.EaseType.linear);
	}

}
