/*
 * Serializable record for one promoted app: its display text, image URL and loaded texture, its
 * store link, and its identifiers.
 */
using UnityEngine;

namespace Rentaza.CrossPromo
{
	[System.Serializable]
	public class AppData
	{
		public bool enabled = true;
		public string displayName;
		public string imageURL;
		public Texture2D imageTexture;
		public bool imageHasBeenPlaced;
		public string linkURL;
		public string description;
		public string appID;
		public RentazaConstants.App appType;
	}
}
