/*
 * Plain data holder for a letter's text, display objects and game flags, with no behaviour.
 */
using UnityEngine;

public class TongueLetter : MonoBehaviour 
{
	public string letterText = string.Empty;
	public TMPro.TextMeshPro textMesh;
	public SpriteRenderer shadow;
	public bool vowel = false;
	public int toy;
	
	public bool found = false;
	
	public Vector3 orgScale;
}
