// Stand-in for the NGUI plugin: UIPanel, the container that draws the widgets under it, with its alpha.
using UnityEngine;

public class UIPanel : UIRect
{
    [SerializeField] float mAlpha = 1f;

    public override float alpha
    {
        get { return mAlpha; }
        set { mAlpha = Mathf.Clamp01(value); }
    }

    /// <summary>
    /// A panel has no size of its own: its position follows the middle of its anchored edges.
    /// </summary>
    protected override void OnAnchor()
    {
        Transform t = transform;
        Vector3 pos = t.localPosition;
        if (leftAnchor.target != null && rightAnchor.target != null)
            pos.x = (leftAnchor.Edge(t.parent, true) + rightAnchor.Edge(t.parent, true)) * 0.5f;
        else if (leftAnchor.target != null)
            pos.x = leftAnchor.Edge(t.parent, true);
        else if (rightAnchor.target != null)
            pos.x = rightAnchor.Edge(t.parent, true);
        if (bottomAnchor.target != null && topAnchor.target != null)
            pos.y = (bottomAnchor.Edge(t.parent, false) + topAnchor.Edge(t.parent, false)) * 0.5f;
        else if (bottomAnchor.target != null)
            pos.y = bottomAnchor.Edge(t.parent, false);
        else if (topAnchor.target != null)
            pos.y = topAnchor.Edge(t.parent, false);
        t.localPosition = pos;
    }
}
