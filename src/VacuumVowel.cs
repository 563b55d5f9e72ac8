/*
 * Colors its TextMeshPro by the toy that the text's first character maps to. Flash then repeatedly
 * punches the object's scale.
 */
using UnityEngine;

[RequireComponent (typeof (TMPro.TextMeshPro))]
public class VacuumVowel : MonoBehaviour 
{
	TMPro.TextMeshPro textMesh;

	void Awake()
	{
		textMesh = GetComponent<TMPro.TextMeshPro>();
	}

	// Use this for initialization
	void Start () 
	{
		// The text must not be empty, because its first character is read.
		textMesh.color = VowelsConstants.ColorFromToyId(VowelsConstants.CharToToyId(textMesh.text[0]));

	}

	public void Flash()
	{
		// Punches once per second, starting after one second; nothing here cancels the repetition.
		InvokeRepeating("OneFlash", 1f, 1f);
	}

	void OneFlash()
	{
		float punchAmount = 1.1f;

		iTween.PunchScale(this.gameObject, iTween.Hash("amount", Vector3.one * punchAmount, "time", 1f));
	}
}
