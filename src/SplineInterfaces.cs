/*
 * Contracts for spline gradients, outlines, control points, buttons and triangulators; the
 * interfaces hold no code of their own.
 */
using UnityEngine;

public interface ISplineGradient
{
    Vector2 Offset { get; set; }
    float Scale { get; set; }
    float Angle { get; set; }
    Color StartColor { get; set; }
    Color EndColor { get; set; }
    bool StyleLocalPositioning { get; set; }
}

public interface ISplineOutline
{
    Spline.OutlineType Type { get; set; }
    Color StartColor { get; set; }
    Color EndColor { get; set; }
    float Width { get; set; }
    /// <summary>
    /// Width is a single value, while GetWidth asks for a width at a given index.
    /// </summary>
    float GetWidth(int index);
    float AntialiasingWidth { get; set; }
    Spline.CornerType CornerType { get; set; }
}

/// <summary>
/// Each point exposes position and both tangents twice, in world and local space, and its Index is
/// read-only.
/// </summary>
public interface ISplinePoint
{
    int Index { get; }
    Vector3 Position { get; set; }
    Vector3 InTangent { get; set; }
    Vector3 OutTangent { get; set; }
    Vector3 PositionLocal { get; set; }
    Vector3 InTangentLocal { get; set; }
    Vector3 OutTangentLocal { get; set; }
    bool Smooth { get; set; }
}

public interface IRageButton
{
    void Click();
    void HoverIn();
    void HoverOut();
}

public interface IRageTriangulator
{
    int[] Triangulate(Vector2[] verts);
}
