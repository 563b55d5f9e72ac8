// Stand-in for the NGUI plugin: UIBasicSprite, the base of sprite and texture widgets, with its draw type.
using UnityEngine;

public abstract class UIBasicSprite : UIWidget
{
    public enum Type
    {
        Simple,
        Sliced,
        Tiled,
        Filled,
        Advanced
    }

    [SerializeField] protected Type mType = Type.Simple;

    public Type type
    {
        get { return mType; }
        set { mType = value; }
    }
}
