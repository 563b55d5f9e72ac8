/*
 * Holds the five sprite layers of one display item and fades, shows and reorders them as a group
 * for the display manager. Start fills the renderer array from children named Text, Vowel_Glow,
 * Image, Image_Glow and Drop_Shadow, slotted by OBJ_TYPE, and then makes the item transparent and
 * hidden. Fades use iTween colour tweens on each layer's object. The glow layers are handled apart
 * from the rest, so the manager can light the glow while the picture stays dim.
 */
using UnityEngine;

[System.Serializable]
public class LightDisplayObject : MonoBehaviour
{
	public enum OBJ_TYPE
	{
		TEXT,
		VOWEL_GLOW,
		IMAGE,
		IMAGE_GLOW,
		DROP_SHADOW,

		COUNT
	}

	// Parameters
	public SpriteRenderer[] arSpriteRenderer;
	/// <summary>
	/// Set by the display manager for items taken into the current round.
	/// </summary>
	public bool bUsed = false;
	/// <summary>
	/// The manager converts this with VowelsConstants.CharToToyId and compares the result with
	/// detected toy numbers.
	/// </summary>
	public char cVowel;

	//
	// Init & Cleanup
	//

	void Start()
	{
		{
			// Any serialized contents are replaced. Every layer method expects all five named
			// children to be present, since the slots are indexed or looped over directly.
			this.arSpriteRenderer = new SpriteRenderer[(int)OBJ_TYPE.COUNT];

			foreach (Transform tr in this.transform)
			{
				switch (tr.name)
				{
					case "Text":
						this.arSpriteRenderer[(int)OBJ_TYPE.TEXT] = tr.GetComponent<SpriteRenderer>();
						break;

					case "Vowel_Glow":
						this.arSpriteRenderer[(int)OBJ_TYPE.VOWEL_GLOW] = tr.GetComponent<SpriteRenderer>();
						// Only the vowel glow has its material colour cleared here; the other
						// layers rely on SetAlphaAll below.
						this.arSpriteRenderer[(int)OBJ_TYPE.VOWEL_GLOW].material.color = new Vector4(1.0f, 1.0f, 1.0f, 0.0f);
						break;

					case "Image":
						this.arSpriteRenderer[(int)OBJ_TYPE.IMAGE] = tr.GetComponent<SpriteRenderer>();
						break;

					case "Image_Glow":
						this.arSpriteRenderer[(int)OBJ_TYPE.IMAGE_GLOW] = tr.GetComponent<SpriteRenderer>();
						break;

					case "Drop_Shadow":
						this.arSpriteRenderer[(int)OBJ_TYPE.DROP_SHADOW] = tr.GetComponent<SpriteRenderer>();
						break;
				}
			}

			SetAlphaAll(0.0f, 0.0f);
		}

		RenderAll (false);
		return;
	}


	//
	// Alpha Control
	//

	public void SetTextInvisible()
	{
		// The text and both glows fade out in a quarter second, while the image and drop shadow
		// stay as they are.
		iTween.ColorTo(this.arSpriteRenderer[(int)OBJ_TYPE.TEXT].gameObject, new Color(1.0f, 1.0f, 1.0f, 0.0f), 0.25f);
		iTween.ColorTo(this.arSpriteRenderer[(int)OBJ_TYPE.VOWEL_GLOW].gameObject, new Color(1.0f, 1.0f, 1.0f, 0.0f), 0.25f);
		iTween.ColorTo(this.arSpriteRenderer[(int)OBJ_TYPE.IMAGE_GLOW].gameObject, new Color(1.0f, 1.0f, 1.0f, 0.0f), 0.25f);
	}

	public void SetAlphaAll(float fAlpha, float fLifespan)
	{
		SetAlphaObjects(fAlpha, fLifespan);
		SetAlphaGlow(fAlpha, fLifespan);
	}

	public void SetAlphaObjects(float fAlpha, float fLifespan)
	{
		// Touches only TEXT, IMAGE and DROP_SHADOW; the two glow slots are skipped and left to
		// SetAlphaGlow.
		for (int i = 0; i < (int)OBJ_TYPE.COUNT; ++i)
		{
			switch (i)
			{
				case (int)OBJ_TYPE.VOWEL_GLOW:
				case (int)OBJ_TYPE.IMAGE_GLOW:
					continue;
			}

			iTween.ColorTo(this.arSpriteRenderer[i].gameObject, new Color(1.0f, 1.0f, 1.0f, fAlpha), fLifespan);
		}
	}

	public void SetAlphaGlow(float fAlpha, float fLifespan)
	{
		iTween.ColorTo(this.arSpriteRenderer[(int)OBJ_TYPE.VOWEL_GLOW].gameObject, new Color(1.0f, 1.0f, 1.0f, fAlpha), fLifespan);
		iTween.ColorTo(this.arSpriteRenderer[(int)OBJ_TYPE.IMAGE_GLOW].gameObject, new Color(1.0f, 1.0f, 1.0f, fAlpha), fLifespan);
	}


	//
	// Object Selection
	//

	public void RenderAll(bool bRender)
	{
		foreach (SpriteRenderer sr in this.arSpriteRenderer)
			sr.enabled = bRender;
	}

	public void RenderExcept(bool bRender, OBJ_TYPE objType)
	{
		for (int i = 0; i < (int)OBJ_TYPE.COUNT; ++i)
		{
			// Every layer but objType is switched; objType keeps its current state.
			if (objType != (OBJ_TYPE)i)
				this.arSpriteRenderer[i].enabled = bRender;
		}
	}

	public void RenderVowel(bool bRender)
	{
		Debug.Log ("Vowel: " + bRender);
		this.arSpriteRenderer [(int)OBJ_TYPE.VOWEL_GLOW].enabled = bRender;
	}

	public void BringToFront()
	{
		// Every layer is three higher than in RevertSortingOrder, so the layers keep their order
		// relative to each other but draw above items still at the base values.
		this.arSpriteRenderer [(int)OBJ_TYPE.TEXT].sortingOrder = 4;
		this.arSpriteRenderer [(int)OBJ_TYPE.VOWEL_GLOW].sortingOrder = 6; 
		this.arSpriteRenderer [(int)OBJ_TYPE.IMAGE].sortingOrder = 4;
		this.arSpriteRenderer [(int)OBJ_TYPE.IMAGE_GLOW].sortingOrder = 3;
		this.arSpriteRenderer [(int)OBJ_TYPE.DROP_SHADOW].sortingOrder = 3;
	}

	public void RevertSortingOrder()
	{
		this.arSpriteRenderer [(int)OBJ_TYPE.TEXT].sortingOrder = 1;
		this.arSpriteRenderer [(int)OBJ_TYPE.VOWEL_GLOW].sortingOrder = 3; 
		this.arSpriteRenderer [(int)OBJ_TYPE.IMAGE].sortingOrder = 1;
		this.arSpriteRenderer [(int)OBJ_TYPE.IMAGE_GLOW].sortingOrder = 0;
		this.arSpriteRenderer [(int)OBJ_TYPE.DROP_SHADOW].sortingOrder = 0;
	}
}
