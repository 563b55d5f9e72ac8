// Stand-in for the NGUI plugin: UIWidget, a centred rectangle of width by height units with a colour.
using UnityEngine;

/// <summary>
/// This widget is always centred on its transform, unlike NGUI's UIWidget, whose pivot sets the
/// point that SetRect, worldCorners and anchoring measure from.
/// </summary>
public class UIWidget : UIRect
{
    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;

    public Color color
    {
        get { return mColor; }
        set { mColor = value; }
    }

    public override float alpha
    {
        get { return mColor.a; }
        set { mColor.a = Mathf.Clamp01(value); }
    }

    public int width
    {
        get { return mWidth; }
        set { mWidth = Mathf.Max(2, value); }
    }

    public int height
    {
        get { return mHeight; }
        set { mHeight = Mathf.Max(2, value); }
    }

    public void SetDimensions(int w, int h)
    {
        width = w;
        height = h;
    }

    /// <summary>
    /// Places the widget in its parent's space: x and y are its bottom-left corner.
    /// </summary>
    public void SetRect(float x, float y, float width, float height)
    {
        this.width = Mathf.RoundToInt(width);
        this.height = Mathf.RoundToInt(height);
        Vector3 pos = transform.localPosition;
        transform.localPosition = new Vector3(x + width * 0.5f, y + height * 0.5f, pos.z);
    }

    /// <summary>
    /// Bottom-left, top-left, top-right and bottom-right corners in world space.
    /// </summary>
    public Vector3[] worldCorners
    {
        get
        {
            float x = mWidth * 0.5f, y = mHeight * 0.5f;
            Transform t = transform;
            return new Vector3[]
            {
                t.TransformPoint(-x, -y, 0f),
                t.TransformPoint(-x, y, 0f),
                t.TransformPoint(x, y, 0f),
                t.TransformPoint(x, -y, 0f)
            };
        }
    }

    protected override void OnAnchor()
    {
        Transform t = transform;
        Transform space = t.parent;
        Vector3 pos = t.localPosition;
        float left = pos.x - mWidth * 0.5f, right = pos.x + mWidth * 0.5f;
        float bottom = pos.y - mHeight * 0.5f, top = pos.y + mHeight * 0.5f;
        if (leftAnchor.target != null) left = leftAnchor.Edge(space, true);
        if (rightAnchor.target != null) right = rightAnchor.Edge(space, true);
        if (bottomAnchor.target != null) bottom = bottomAnchor.Edge(space, false);
        if (topAnchor.target != null) top = topAnchor.Edge(space, false);
        width = Mathf.RoundToInt(right - left);
        height = Mathf.RoundToInt(top - bottom);
        t.localPosition = new Vector3((left + right) * 0.5f, (bottom + top) * 0.5f, pos.z);
    }
}
