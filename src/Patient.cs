/*
 * Holds serializable data, set in the inspector, for waiting-room patients and their examinations:
 * names, waiting-room animation frame ranges and paths, word voice clips, intro and outro clips,
 * and sprite overrides. The classes carry no logic, only fields other code reads.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Patient
{
    /// <summary>
    /// Starts as empty rather than null, like the other string fields here.
    /// </summary>
    public string displayName = string.Empty;
    public List<Examination> examinations = new List<Examination>();
    public AfterEffectAnimation afterEffectAnimation; //animation when patient is visible
    public AfterEffectAnimation afterEffectAnimation_Selected; //animation when patient has been selected
    public int bringCurtainInXFramesBeforeEnd;

    public int examinationIndex;
    public List<SpriteRenderer> AEOverrideInRenderers;

    public List<float> chairXPositions;
    public Transform containerTransform;
    public int chairPositionIndex;
}


[System.Serializable]
public class Examination
{
    public string displayName = string.Empty;
    public List<WaitingRoomAEAnimPlayInfo> waitingRoomAEAnimPlayInfoIdle = new List<WaitingRoomAEAnimPlayInfo>();
    public List<WaitingRoomAEAnimPlayInfo> waitingRoomAEAnimPlayInfoTransitionToGameplay = new List<WaitingRoomAEAnimPlayInfo>();
    public List<ExaminationWordVOInfo> ExaminationWordVOs;
    public List<AudioClip> introVOs;
    public List<AudioClip> extroVOs;
    public List<Sprite> AEOverrideSprites;
}

[System.Serializable]
public class WaitingRoomAEAnimPlayInfo {
    /// <summary>
    /// With endFrame, bounds a frame range of the waiting-room animation.
    /// </summary>
    public int startFrame;
    public int endFrame;
    public string afterEffectAnimationPathWaiting = string.Empty;
    public string afterEffectAnimationPathSelected = string.Empty;
}

[System.Serializable]
public class ExaminationWordVOInfo
{
    public AudioClip targetClip;
    public string targetWord = string.Empty;
    public string pathToAudioClip = string.Empty;
}
