/*
 * Once, at Start, writes the ArabicFixer result for the text field into the TextMesh, with the
 * tashkeel and hinduNumbers flags passed through.
 */
using UnityEngine;

public class Fix3dTextCS : MonoBehaviour {
	public string text;
	public bool tashkeel = true;
	public bool hinduNumbers = true;
	
	void Start () {
		gameObject.GetComponent<TextMesh>().text = ArabicSupport.ArabicFixer.Fix(text , tashkeel, hinduNumbers);
	}
	
	
	void Update () {
		
	}
}
