/*
 * Lists the target stores; the store getter always reports GooglePlay, so every store check
 * compares against that.
 */
using UnityEngine;

public static class StoreSelection {

	public enum Store{
		AppleStore,
		GooglePlay,
		Amazon,
		Samsung,
		InStoreDemo,
		IXDARIXDemo,
		ChineseStore,
		ChineseGooglePlay,
		QVCDemo

	}

	public static Store store
	{
		get{
			return Store.GooglePlay;

		}
	}




}
