/*
 * Switches the primary or secondary localization language through parameterless per-language
 * wrappers. Only primary changes raise the static OnLanguageChanged event; a secondary change sets
 * SecondaryLocalization.language without notifying anyone. In Chinese store builds, Start also
 * collapses the parent panel and switches to Chinese.
 */
using UnityEngine;

public class LanguageManager : MonoBehaviour
{
	public delegate void LanguageChangedHandler ();
	public static LanguageChangedHandler OnLanguageChanged;

	public UIWidget title;
	public int movePanelYWhenHidden;

	private void Start() {
		// move up settings panel a little bit for chinese only
		if(StoreSelection.store == StoreSelection.Store.ChineseStore || StoreSelection.store == StoreSelection.Store.ChineseGooglePlay) {
			// Zeroing the parent's y scale flattens the panel. The title's top and bottom anchors
			// are shifted by the same movePanelYWhenHidden, so the title moves while keeping its
			// height.
			Vector3 scale = transform.parent.localScale;
			scale.y = 0.0f;
			transform.parent.localScale = scale;
			title.bottomAnchor.absolute += movePanelYWhenHidden;
			title.topAnchor.absolute += movePanelYWhenHidden;
			ChangeToChinese();
		}
	}

	public void ChangeTo(string language)
	{
		Localization.language = language;
		// notify listeners
		if (OnLanguageChanged != null) {
			OnLanguageChanged ();
		}
	}
	
	public void ChangeSecondaryTo(string language)
	{
		MonoBehaviour.print("Secondary language changed");
		SecondaryLocalization.language = language;
	}
	
	public void ChangeToFrench()
	{
		ChangeTo("French");
	}
	
	public void ChangeToEnglish()
	{
		ChangeTo("English");
	}
	
	public void ChangeToEnglishUK()
	{
		ChangeTo("English-UK");
	}
	
	public void ChangeToGerman()
	{
		ChangeTo("German");
	}

	/// <summary>
	/// German and Deutsch are sent as two separate language names.
	/// </summary>
	public void ChangeToDeutsch()
	{
		ChangeTo("Deutsch");
	}
	
	public void ChangeToJapanese()
	{
		ChangeTo("Japanese");
	}
	public void ChangeToChinese()
	{
		ChangeTo("Chinese");
	}
	
	public void ChangeToItalian()
	{
		ChangeTo("Italian");
	}

	public void ChangeToSpanish()
	{
		ChangeTo("Spanish");
	}

	public void ChangeToRussian()
	{
		ChangeTo("Russian");
	}

	public void ChangeToPortuguese()
	{
		ChangeTo("Portuguese");
	}

	public void ChangeToKorean()
	{
		ChangeTo("Korean");
	}
	
	public void ChangeToArabic()
	{
		ChangeTo("Arabic");
	}



	
	public void ChangeSecondaryToFrench()
	{
		ChangeSecondaryTo("French");
	}
	
	public void ChangeSecondaryToEnglish()
	{
		ChangeSecondaryTo("English");
	}
	
	public void ChangeSecondaryToGerman()
	{
		ChangeSecondaryTo("German");
	}

	public void ChangeSecondaryToDeutsch()
	{
		ChangeSecondaryTo("Deutsch");
	}
	
	public void ChangeSecondaryToJapanese()
	{
		ChangeSecondaryTo("Japanese");
	}
	public void ChangeSecondaryToChinese()
	{
		ChangeSecondaryTo("Chinese");
	}
	
	public void ChangeSecondaryToItalian()
	{
		ChangeSecondaryTo("Italian");
	}
	
	public void ChangeSecondaryToSpanish()
	{
		ChangeSecondaryTo("Spanish");
	}
	
	public void ChangeSecondaryToRussian()
	{
		ChangeSecondaryTo("Russian");
	}
	
	public void ChangeSecondaryToPortuguese()
	{
		ChangeSecondaryTo("Portuguese");
	}
	
	public void ChangeSecondaryToKorean()
	{
		ChangeSecondaryTo("Korean");
	}
	
	public void ChangeSecondaryToArabic()
	{
		ChangeSecondaryTo("Arabic");
	}



}
