/*
 * Opens and closes an in-game settings panel. The isOpen setter swaps the cog and close icons with
 * scale tweens and moves the panel between its TweenPosition from and to points, opening with a
 * bounce three times slower than closing. While the panel is open, a 5-second timer closes it
 * again, and other buttons restart or cancel that timer.
 */
using UnityEngine;

public class InGameSettingsButton : MonoBehaviour {

	public GameObject cog;
	public GameObject close;
	
	private bool _isOpen;

	public TweenPosition settings;

	bool isOpen 
	{
		get {return _isOpen;}
		set {
			cog.GetOrAddComponent<ScaleTweenable>().TweenScale(value?0f:1f,0.2f,0,iTween.EaseType.easeOutExpo);
			close.GetOrAddComponent<ScaleTweenable>().TweenScale(value?1f:0f,0.2f,0,iTween.EaseType.easeOutExpo);
			settings.GetOrAddComponent<PositionTweenable>().TweenPosition(value?settings.to:settings.from,value?settings.duration*3f:settings.duration , 0, value?iTween.EaseType.easeOutBounce:iTween.EaseType.easeInBack,true);
			_isOpen = value;
		}
	}

	void Start ()
	{
		isOpen = false;
	}
	
	private bool available = true;

	void OnClick() {
		if (!available) return;
		if(isOpen){CancelTimer();}
		isOpen = !isOpen;
		// Clicks are ignored for 0.2 s, the length of the icon tweens.
		available = false;
		Invoke("ActivateCollider",.2f);
		if(isOpen){ReinitTimer();}
	}

	void ActivateCollider(){
		available = true;
	}
	void OnPress(bool isPressed){
		if(isPressed){
			BRILELORManager.instance.TapObjectInScene();
			
		}
		InputManager.inputEnabled = !isPressed;
	}

	public void CancelTimer(){
		CancelInvoke("ToggleBack");
	}

	public void ReinitTimer(){
		CancelInvoke("ToggleBack");
		Invoke("ToggleBack",5f);
	}

	void ToggleBack(){
		isOpen=false;
	}
}
