// Stand-in for the NGUI plugin: UIRoot, the top of a UI hierarchy, scaled so manualHeight units fill the screen height.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
    /// <summary>
    /// The screen's height in UI units; the root's scale is 2 / manualHeight, so an orthographic
    /// camera of size 1 shows exactly that many units from bottom to top.
    /// </summary>
    public int manualHeight = 720;

    void Awake()
    {
        UpdateScale();
    }

    void Update()
    {
        UpdateScale();
    }

    void UpdateScale()
    {
        float size = 2f / Mathf.Max(2, manualHeight);
        Vector3 scale = transform.localScale;
        if (scale.x != size || scale.y != size || scale.z != size)
            transform.localScale = new Vector3(size, size, size);
    }
}
