/*
 * Lets the Android back key (Escape) click this object, as a tap would: OnClick is sent to it while
 * it is active and isSelectable allows it. Subclasses narrow isSelectable to the screens where back
 * should act.
 */
using UnityEngine;

public class BackButtonClickButton : MonoBehaviour
{
    /// <summary>
    /// By default the button can be clicked while its collider, if it has one, is enabled.
    /// </summary>
    protected virtual bool isSelectable
    {
        get
        {
            Collider buttonCollider = GetComponent<Collider>();
            return buttonCollider == null || buttonCollider.enabled;
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && isSelectable)
        {
            gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        }
    }
}
