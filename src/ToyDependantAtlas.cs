/*
 * Gives an object with a UISprite, in edit mode too, cached access to that sprite; the atlas
 * property reads and writes that sprite's own atlas.
 */
using UnityEngine;
using System;

[ExecuteInEditMode]
[RequireComponent(typeof(UISprite))]
public class ToyDependantAtlas : MonoBehaviour {

	#region VARIABLES
	private UISprite _sprite;

	private UnityEngine.Object oldParentFolder;
	public UnityEngine.Object parentFolder;

	private string oldName;
	public string name;

	private UISprite sprite
	{
		get
		{
			if(_sprite == null)
			{
				_sprite = GetComponent < UISprite > ();
			}

			return _sprite;
		}
	}
	private UIAtlas atlas { get { return sprite.atlas; } set { sprite.atlas = value; } }

	#endregion


}
