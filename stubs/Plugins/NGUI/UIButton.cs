// Stand-in for the NGUI plugin: UIButton, which runs its onClick delegates when its object is clicked.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
    /// <summary>
    /// The button whose onClick delegates are running, else null.
    /// </summary>
    public static UIButton current;

    public List<EventDelegate> onClick = new List<EventDelegate>();

    /// <summary>
    /// A button takes clicks while it is enabled and its collider, if any, is enabled; setting it
    /// switches the collider, or the button itself when there is none.
    /// </summary>
    public bool isEnabled
    {
        get
        {
            if (!enabled)
                return false;
            Collider col = GetComponent<Collider>();
            if (col != null)
                return col.enabled;
            Collider2D col2D = GetComponent<Collider2D>();
            return col2D == null || col2D.enabled;
        }
        set
        {
            Collider col = GetComponent<Collider>();
            Collider2D col2D = GetComponent<Collider2D>();
            if (col != null)
                col.enabled = value;
            else if (col2D != null)
                col2D.enabled = value;
            else
                enabled = value;
        }
    }

    void OnClick()
    {
        if (current != null || !isEnabled)
            return;
        current = this;
        try
        {
            EventDelegate.Execute(onClick);
        }
        finally
        {
            current = null;
        }
    }
}
