/*
 * Once, at Start, writes the ArabicFixer result for the text field into this object's GUIText,
 * with both flags passed through.
 */
using UnityEngine;

public class FixGUITextCS : MonoBehaviour {
	public string text;
	public bool tashkeel = true;
	public bool hinduNumbers =true;
	
	void Start () {
		gameObject.GetComponent<GUIText>().text = ArabicSupport.ArabicFixer.Fix(text , tashkeel, hinduNumbers);		
		
	}
	
	
	void Update () {
		
	}
}
