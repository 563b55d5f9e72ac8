// Stand-in for the After Effects player plugin: IAEFrameTemplate and AEFrameTemplate (one layer's state at one frame).
using UnityEngine;

/// <summary>
/// A layer's properties at one frame: position and pivot in composition pixels (y down), scale as
/// a factor, rotation in degrees (clockwise), opacity from 0 to 1. Each IsXChanged flag tells
/// whether the frame sets that property.
/// </summary>
[System.Serializable]
public abstract class IAEFrameTemplate
{
    public int index;

    public abstract Vector3 scale { get; set; }
    public abstract Vector3 pivot { get; set; }
    public abstract float rotation { get; set; }
    public abstract float opacity { get; set; }
    public abstract Vector3 position { get; set; }

    public abstract bool IsScaleChanged { get; set; }
    public abstract bool IsPivotChnaged { get; set; }
    public abstract bool IsRotationChanged { get; set; }
    public abstract bool IsOpcityChanged { get; set; }
    public abstract bool IsPositionChanged { get; set; }
}

/// <summary>
/// The full frame record: every property is stored, and writing a property marks it changed.
/// </summary>
[System.Serializable]
public class AEFrameTemplate : IAEFrameTemplate
{
    [SerializeField] private Vector3 _scale = Vector3.one;
    [SerializeField] private Vector3 _pivot = Vector3.zero;
    [SerializeField] private float _rotation;
    [SerializeField] private float _opacity = 1f;
    [SerializeField] private Vector3 _position = Vector3.zero;
    [SerializeField] private bool _scaleChanged;
    [SerializeField] private bool _pivotChanged;
    [SerializeField] private bool _rotationChanged;
    [SerializeField] private bool _opacityChanged;
    [SerializeField] private bool _positionChanged;

    public override Vector3 scale
    {
        get { return _scale; }
        set { _scale = value; _scaleChanged = true; }
    }

    public override Vector3 pivot
    {
        get { return _pivot; }
        set { _pivot = value; _pivotChanged = true; }
    }

    public override float rotation
    {
        get { return _rotation; }
        set { _rotation = value; _rotationChanged = true; }
    }

    public override float opacity
    {
        get { return _opacity; }
        set { _opacity = value; _opacityChanged = true; }
    }

    public override Vector3 position
    {
        get { return _position; }
        set { _position = value; _positionChanged = true; }
    }

    public override bool IsScaleChanged
    {
        get { return _scaleChanged; }
        set { _scaleChanged = value; }
    }

    public override bool IsPivotChnaged
    {
        get { return _pivotChanged; }
        set { _pivotChanged = value; }
    }

    public override bool IsRotationChanged
    {
        get { return _rotationChanged; }
        set { _rotationChanged = value; }
    }

    public override bool IsOpcityChanged
    {
        get { return _opacityChanged; }
        set { _opacityChanged = value; }
    }

    public override bool IsPositionChanged
    {
        get { return _positionChanged; }
        set { _positionChanged = value; }
    }

    /// <summary>
    /// Takes over the properties that the given frame changes.
    /// </summary>
    public void Apply(IAEFrameTemplate change)
    {
        if (change.IsScaleChanged)
            scale = change.scale;
        if (change.IsPivotChnaged)
            pivot = change.pivot;
        if (change.IsRotationChanged)
            rotation = change.rotation;
        if (change.IsOpcityChanged)
            opacity = change.opacity;
        if (change.IsPositionChanged)
            position = change.position;
    }
}
