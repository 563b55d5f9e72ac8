/*
 * A base for door objects. It offers virtual hooks that do nothing, and subclasses override them.
 * IsAEAnimation is true only for the two AE animation types.
 */
using UnityEngine;

public class BaseDoorObject : MonoBehaviour {
    
    public enum ANIM_TYPE
    {
        UNITY,
        AE_ELEVATOR,
        AE_TURTLE
    }
    public ANIM_TYPE AnimationType;

	public bool IsAEAnimation
	{
		get{ return AnimationType == ANIM_TYPE.AE_ELEVATOR || AnimationType == ANIM_TYPE.AE_TURTLE; }
	}

    public virtual void Init(){}
    public virtual void PlayAnimation(){}
    /// <summary>
    /// By default it returns the literal text "NULL", not a null reference.
    /// </summary>
    public virtual string GetCurrentAnimationText(){ return "NULL"; }
    public virtual void SetRenderOptions(Transform trans, int nSortingOrder, bool bEnabled){ }
}
