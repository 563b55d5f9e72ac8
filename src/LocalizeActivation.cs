/*
 * Shows one child per language. Subclasses supply keyToUse, and on Start, on each language change
 * and on each re-enable after Start, the localized value of that key picks the child to keep
 * active.
 */
using UnityEngine;

public abstract class LocalizeActivation : MonoBehaviour
{
    #region Private Variables

    bool mStarted = false;

    #endregion Private Variables

    #region Protected Variables

    protected abstract string keyToUse { get; }

    #endregion Protected Variables

    #region MonoBehaviour

    protected void OnEnable() { if (mStarted) OnLocalize(); }

    #endregion MonoBehaviour


    protected void Start()
    {
        mStarted = true;
        OnLocalize();
        Localization.OnLanguageChanged += OnLocalize;
    }

    protected void OnDestroy()
    {
        Localization.OnLanguageChanged -= OnLocalize;
    }

    protected void OnLocalize()
    {
        if (string.IsNullOrEmpty(keyToUse))
        {
            return;
        }

        string value = Localization.Get(keyToUse, true);

        // If this isn't a valid key, do nothing.
        if (string.IsNullOrEmpty(value))
        {
            return;
        }

        // activate only the child whose name matches the value
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            // Every child is set, so with the value "English" a child named "English" is activated
            // and all others are deactivated; if none matches, all end up inactive.
            child.gameObject.SetActive(child.name == value);
        }
    }
}
