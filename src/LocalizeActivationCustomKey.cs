/*
 * Supplies the activation key from a field set in the inspector.
 */
using UnityEngine;

public class LocalizeActivationCustomKey : LocalizeActivation
{
    [SerializeField]
    string key;

    protected override string keyToUse
    {
        get
        {
            return key;
        }
    }
}
