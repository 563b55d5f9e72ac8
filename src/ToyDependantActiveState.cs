/*
 * Toggles scene objects at startup by the current app's toys: an object is active only when its
 * toy equals mainToys exactly, so a combined mainToys value activates none of them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ToyDependantActiveState : MonoBehaviour {

	[SerializeField]
	private List<ToyGameObjectCombination> objectsToActivate;

	[Serializable]
	private class ToyGameObjectCombination
	{
		public RentazaConstants.Toys toy;
		public GameObject gameObject;
	}

	void Start()
	{
		foreach (ToyGameObjectCombination comb in objectsToActivate)
		{
			comb.gameObject.SetActive(RentazaConstants.instance != null && comb.toy == RentazaConstants.instance.mainToys);
		}
	}
	
}
