/*
 * MonoBehaviour holding a reference to its AfterEffectAnimation.
 */
using UnityEngine;

public class AESpriteRenderer : MonoBehaviour
{
    public AfterEffectAnimation anim;
    public AESpriteRenderer()
    {
    }
}
