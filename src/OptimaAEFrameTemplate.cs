/*
 * Sparse frame record that keeps only the properties a frame actually changes. The constructor
 * copies each property of a full AEFrameTemplate only when its changed flag is set. Property
 * setters write into one of two typed lists keyed by FrameChange.Type, and getters fall back to 0
 * or Vector3.zero when no entry exists. Each IsXChanged flag is computed from whether an entry is
 * present, so a value and its flag cannot disagree; clearing a flag deletes the entry.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class FrameChange
{
    /// <summary>
    /// Tags which property an entry holds: Scale, Pivot and Position are kept in vectorChanges,
    /// Rotation and Opacity in floatChanges.
    /// </summary>
    public enum Type
    {
        Scale,
        Pivot,
        Rotation,
        Opacity,
        Position
    }
    public Type type;
}
[System.Serializable]
public class VectorChange : FrameChange
{
    public Vector3 value;

    public VectorChange(Type type, Vector3 value)
    {
        this.type = type;
        this.value = value;
    }
}
[System.Serializable]
public class FloatChange : FrameChange
{
    public float value;
    public FloatChange(Type type, float value)
    {
        this.type = type;
        this.value = value;
    }
}

[System.Serializable]
public class OptimAEFrameTemplate : IAEFrameTemplate
{
    /// <summary>
    /// Public so Unity serializes them. Through the setters each list holds at most one entry per
    /// Type, because an existing match is overwritten instead of appended.
    /// </summary>
    public List<FloatChange> floatChanges = new List<FloatChange>();
    public List<VectorChange> vectorChanges = new List<VectorChange>();

    public OptimAEFrameTemplate(AEFrameTemplate original)
    {
        // Example: if only rotation is flagged, at 45, floatChanges becomes [Rotation 45] and
        // vectorChanges stays empty. A later read of scale then gives Vector3.zero and
        // IsScaleChanged gives false.
        index = original.index;
        if (original.IsOpcityChanged)
            opacity = original.opacity;
        if (original.IsRotationChanged)
            rotation = original.rotation;
        if (original.IsPivotChnaged)
            pivot = original.pivot;
        if (original.IsPositionChanged)
            position = original.position;
        if (original.IsScaleChanged)
            scale = original.scale;
    }

    private void SetVectorChange(FrameChange.Type type, Vector3 value)
    {
        // A linear search is enough, since the setters leave at most three vector entries. An
        // entry of the same type is updated in place; otherwise a new one is added.
        foreach (FrameChange change in vectorChanges)
        {
            if (change.type == type)
            {
                ((VectorChange)change).value = value;
                return;
            }
        }
        vectorChanges.Add(new VectorChange(type, value));
    }
    private void SetFloatChange(FrameChange.Type type, float value)
    {
        foreach (FrameChange change in floatChanges)
        {
            if (change.type == type)
            {
                ((FloatChange)change).value = value;
                return;
            }
        }
        floatChanges.Add(new FloatChange(type, value));
    }

    private float GetFloatChange(FrameChange.Type type)
    {
        foreach (FrameChange change in floatChanges)
        {
            if (change.type == type)
            {
                return ((FloatChange)change).value;
            }
        }
        // An absent entry yields 0, so callers must check the matching IsXChanged flag to tell an
        // unset value from a real 0.
        return 0;
    }
    private Vector3 GetVectorChange(FrameChange.Type type)
    {
        foreach (FrameChange change in vectorChanges)
        {
            if (change.type == type)
            {
                return ((VectorChange)change).value;
            }
        }
        return Vector3.zero;
    }

    private bool IsChanged(FrameChange.Type type)
    {
        // Both lists are searched, so the result does not depend on which list a type is stored
        // in.
        foreach (FrameChange change in floatChanges)
        {
            if (change.type == type)
            {
                return true;
            }
        }
        foreach (FrameChange change in vectorChanges)
        {
            if (change.type == type)
            {
                return true;
            }
        }
        return false;
    }

    private void RemoveChange(FrameChange.Type type)
    {
        // Drops every entry of the type from both lists; an absent type is a no-op.
        floatChanges.RemoveAll(change => change.type == type);
        vectorChanges.RemoveAll(change => change.type == type);

    }

    public override Vector3 scale
    {
        get
        {
            return GetVectorChange(FrameChange.Type.Scale);
        }

        // Writing any value, even zero, creates an entry and so marks scale as changed.
        set
        {
            SetVectorChange(FrameChange.Type.Scale, value);
        }
    }

    public override Vector3 pivot
    {
        get
        {
            return GetVectorChange(FrameChange.Type.Pivot);
        }

        set
        {
            SetVectorChange(FrameChange.Type.Pivot, value);
        }
    }

    public override float rotation
    {
        get
        {
            return GetFloatChange(FrameChange.Type.Rotation);
        }

        set
        {
            SetFloatChange(FrameChange.Type.Rotation, value);
        }
    }



    public override float opacity
    {
        get
        {
            return GetFloatChange(FrameChange.Type.Opacity);
        }

        set
        {
            SetFloatChange(FrameChange.Type.Opacity, value);
        }
    }

    public override Vector3 position
    {
        get
        {
            return GetVectorChange(FrameChange.Type.Position);
        }

        set
        {
            SetVectorChange(FrameChange.Type.Position, value);
        }
    }

    public override bool IsScaleChanged
    {
        get
        {
            return IsChanged(FrameChange.Type.Scale);
        }

        set
        {
            // Setting true does nothing, because a flag only becomes true when a value is written.
            // Setting false deletes the stored value, so later reads return the default.
            if (!value)
                RemoveChange(FrameChange.Type.Scale);
        }
    }

    public override bool IsPivotChnaged
    {
        get
        {
            return IsChanged(FrameChange.Type.Pivot);
        }

        set
        {
            if (!value)
                RemoveChange(FrameChange.Type.Pivot);
        }
    }

    public override bool IsRotationChanged
    {
        get
        {
            return IsChanged(FrameChange.Type.Rotation);
        }

        set
        {
            if (!value)
                RemoveChange(FrameChange.Type.Rotation);
        }
    }

    public override bool IsOpcityChanged
    {
        get
        {
            return IsChanged(FrameChange.Type.Opacity);
        }

        set
        {
            if (!value)
                RemoveChange(FrameChange.Type.Opacity);
        }
    }

    public override bool IsPositionChanged
    {
        get
        {
            return IsChanged(FrameChange.Type.Position);
        }

        set
        {
            // Same rule as the other flags: false removes the Position entry, and true is ignored.
            if (!value)
                RemoveChange(FrameChange.Type.Position);
        }
    }
}
