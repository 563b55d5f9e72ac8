// Stand-in for the After Effects player plugin: AfterEffectAnimation (plays an imported composition frame by frame).
using UnityEngine;
using UnionAssets.FLE;

/// <summary>
/// Plays a composition: frames are numbered from 1 to totalFrames, each lasting frameDuration
/// seconds of scaled time, and at most one frame is entered per Update. Every frame entered is
/// shown on the footage children and dispatched as "enter_frame" with its number; a play that
/// does not loop dispatches "animation_complete" once after its last frame.
/// </summary>
public class AfterEffectAnimation : EventDispatcher
{
    public AECompositionTemplate composition;
    public string imagesFolder = "";
    public bool Loop;
    public int currentFrame;

    [System.NonSerialized] private bool prepared;
    private bool playing;
    private int rangeStart;
    private int rangeEnd;
    private float elapsed;
    private int playStartedAtFrameCount = -1;

    public int totalFrames
    {
        get { return composition != null ? composition.totalFrames : 0; }
    }

    public float frameDuration
    {
        get
        {
            if (composition != null && composition.frameDuration > 0f)
                return composition.frameDuration;
            if (composition != null && composition.duration > 0f && composition.totalFrames > 0)
                return composition.duration / composition.totalFrames;
            // After Effects' default composition rate.
            return 1f / 30f;
        }
    }

    public void Play(bool loop)
    {
        Loop = loop;
        PlayRange(1, totalFrames);
    }

    /// <summary>
    /// Plays from start to end, both included.
    /// </summary>
    public void PlayRange(int start, int end)
    {
        Prepare();
        rangeStart = start;
        rangeEnd = end;
        playing = true;
        elapsed = 0f;
        // Time that passed before this call does not count towards the first frame.
        playStartedAtFrameCount = Time.frameCount;
        EnterFrame(start);
    }

    public void Stop()
    {
        playing = false;
    }

    public void GoToAndStop(int frame)
    {
        Prepare();
        playing = false;
        currentFrame = frame;
        ShowFrame(frame);
    }

    void Update()
    {
        if (!playing || Time.frameCount == playStartedAtFrameCount)
            return;
        elapsed += Time.deltaTime;
        if (elapsed < frameDuration)
            return;
        elapsed -= frameDuration;

        if (currentFrame < rangeEnd)
        {
            EnterFrame(currentFrame + 1);
        }
        else if (Loop)
        {
            EnterFrame(rangeStart);
        }
        else
        {
            playing = false;
            dispatch("animation_complete");
        }
    }

    private void EnterFrame(int frame)
    {
        currentFrame = frame;
        ShowFrame(frame);
        dispatch("enter_frame", frame);
    }

    private void ShowFrame(int frame)
    {
        foreach (AEFootage footage in GetComponentsInChildren<AEFootage>(true))
        {
            footage.GoToFrame(frame);
        }
    }

    /// <summary>
    /// Reads the composition's frames and, when the object has no footage yet, makes one child per
    /// footage layer, the first layer drawn on top.
    /// </summary>
    private void Prepare()
    {
        if (prepared || composition == null)
            return;
        prepared = true;
        composition.FillDictionary();
        composition.FillSecondDictionary();

        if (GetComponentsInChildren<AEFootage>(true).Length > 0)
            return;
        int count = composition.layers.Count;
        for (int i = 0; i < count; i++)
        {
            AELayerTemplate layer = composition.layers[i];
            if (layer == null || layer.type != AELayerType.FOOTAGE)
                continue;
            GameObject child = new GameObject(layer.name);
            child.transform.SetParent(transform, false);
            child.transform.localPosition = new Vector3(0f, 0f, -0.01f * (count - i));
            child.AddComponent<AESpriteFootage>().Init(layer, this, count - i);
        }
    }
}
