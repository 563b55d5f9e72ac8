// Stand-in for the NGUI plugin: UIRect, the base of widgets and panels, with its four edge anchors.
using System;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    /// <summary>
    /// One edge's anchor: the edge sits at the target's sides interpolated by relative (0 the
    /// left or bottom side, 1 the right or top side), plus absolute units. A target without a
    /// widget counts as a point at its position. Without a target the edge is not anchored.
    /// </summary>
    [Serializable]
    public class AnchorPoint
    {
        public Transform target;
        public float relative;
        public int absolute;

        public AnchorPoint() { }
        public AnchorPoint(float relative) { this.relative = relative; }

        /// <summary>
        /// The edge's coordinate in the local space of the given transform (null: world space).
        /// </summary>
        public float Edge(Transform space, bool horizontal)
        {
            UIWidget widget = target.GetComponent<UIWidget>();
            Vector3 low = target.position, high = target.position;
            if (widget != null)
            {
                Vector3[] corners = widget.worldCorners;
                low = corners[0];
                high = corners[2];
            }
            if (space != null)
            {
                low = space.InverseTransformPoint(low);
                high = space.InverseTransformPoint(high);
            }
            return (horizontal ? Mathf.Lerp(low.x, high.x, relative) : Mathf.Lerp(low.y, high.y, relative)) + absolute;
        }
    }

    public AnchorPoint leftAnchor = new AnchorPoint();
    public AnchorPoint rightAnchor = new AnchorPoint(1f);
    public AnchorPoint bottomAnchor = new AnchorPoint();
    public AnchorPoint topAnchor = new AnchorPoint(1f);

    public abstract float alpha { get; set; }

    /// <summary>
    /// The UIRoot above this rect, if any.
    /// </summary>
    public UIRoot root { get { return NGUITools.FindInParents<UIRoot>(transform); } }

    public bool isAnchored
    {
        get { return leftAnchor.target != null || rightAnchor.target != null || bottomAnchor.target != null || topAnchor.target != null; }
    }

    /// <summary>
    /// Moves the anchored edges to their targets now.
    /// </summary>
    public void UpdateAnchors()
    {
        if (isAnchored)
            OnAnchor();
    }

    /// <summary>
    /// Targets are read afresh on every update, so this is the same as UpdateAnchors.
    /// </summary>
    public void ResetAndUpdateAnchors()
    {
        UpdateAnchors();
    }

    /// <summary>
    /// Places the rect from its anchored edges; unanchored edges stay where they are.
    /// </summary>
    protected abstract void OnAnchor();

    // Anchors follow their targets at start and on every frame, as NGUI's default does.
    protected virtual void Start()
    {
        UpdateAnchors();
    }

    protected virtual void Update()
    {
        UpdateAnchors();
    }
}
