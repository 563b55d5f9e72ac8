/*
 * Serializable playback settings for one clip: its animation, name, wrap mode and flags.
 */
using UnityEngine;

[System.Serializable]
public class AEClipTemplate
{
    public AfterEffectAnimation anim;
    public string name;
    public AEWrapMode wrapMode;
    public bool defaultClip;
    public bool IsEditMode;

    public AEClipTemplate()
    {
    }

}
