/*
 * Toggles scene objects at startup by store: each listed object is made active only when its
 * entry's store equals StoreSelection.store, and every other listed object is deactivated.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StoreDependantActiveState : MonoBehaviour {

    [SerializeField]
    private List<StoreGameObjectCombination> objectsToActivate;

    [Serializable]
    private class StoreGameObjectCombination
    {
        public StoreSelection.Store store;
        public GameObject gameObject;
    }

    void Start()
    {
        foreach (StoreGameObjectCombination comb in objectsToActivate)
        {
            comb.gameObject.SetActive(comb.store == StoreSelection.store);
        }
    }

}
