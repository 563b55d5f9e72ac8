// Stand-in for the After Effects player plugin: AELayerTemplate (one layer of a composition and its frames).
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A layer: its source image, size, blending and frame records. Frames are numbered as the
/// composition's (from 1); a record need only hold what changes at its frame. The layer is shown
/// from its first record to its last.
/// </summary>
[System.Serializable]
public class AELayerTemplate
{
    public int index;
    public string name = "";
    public string source = "";
    public string sourceNoExt = "";
    public AELayerType type = AELayerType.FOOTAGE;
    public AELayerBlendingType blending = AELayerBlendingType.NORMAL;
    public float width;
    public float height;

    public List<AEFrameTemplate> frames = new List<AEFrameTemplate>();
    public List<OptimAEFrameTemplate> optimizedFrames = new List<OptimAEFrameTemplate>();

    [System.NonSerialized] private Dictionary<int, IAEFrameTemplate> framesByIndex;
    [System.NonSerialized] private int firstFrame;
    [System.NonSerialized] private int lastFrame;

    public void EmptyList()
    {
        frames.Clear();
    }

    public void FillDictionary()
    {
        foreach (AEFrameTemplate frame in frames)
            AddToDictionary(frame);
    }

    public void EmptySecondList()
    {
        optimizedFrames.Clear();
    }

    public void FillSecondDictionary()
    {
        foreach (OptimAEFrameTemplate frame in optimizedFrames)
            AddToDictionary(frame);
    }

    private void AddToDictionary(IAEFrameTemplate frame)
    {
        if (frame == null)
            return;
        if (framesByIndex == null)
            framesByIndex = new Dictionary<int, IAEFrameTemplate>();
        if (framesByIndex.Count == 0 || frame.index < firstFrame)
            firstFrame = frame.index;
        if (framesByIndex.Count == 0 || frame.index > lastFrame)
            lastFrame = frame.index;
        framesByIndex[frame.index] = frame;
    }

    /// <summary>
    /// The layer's full state at a frame, built from its records up to that frame; null where the
    /// layer is not shown.
    /// </summary>
    public AEFrameTemplate GetFrame(int frame)
    {
        if (framesByIndex == null)
        {
            FillDictionary();
            FillSecondDictionary();
        }
        if (framesByIndex == null || frame < firstFrame || frame > lastFrame)
            return null;
        AEFrameTemplate state = new AEFrameTemplate();
        state.index = frame;
        IAEFrameTemplate record;
        for (int i = firstFrame; i <= frame; i++)
        {
            if (framesByIndex.TryGetValue(i, out record))
                state.Apply(record);
        }
        return state;
    }
}
