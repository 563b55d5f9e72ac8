/*
 * An animation frame action that shifts the sorting order of a SpriteContainerLayer when it fires.
 * Init picks that layer on the animation object, or on its child named targetName, and adds one if
 * none exists.
 */
using UnityEngine;

public class ChangeRenderOrderOnFrame : AEAnimActionOnFrame
{
    private SpriteContainerLayer target;    
    public int sortingOrderShift;
    public string targetName;


    public ChangeRenderOrderOnFrame() { }


    protected override void Init()
    {
        if(string.IsNullOrEmpty(targetName))
        {
            target = anim.GetOrAddComponent<SpriteContainerLayer>();
        }
        else
        {
            // With a name given, the child must exist, or the lookup result is unusable.
            target = anim.gameObject.GetChildByName(targetName).GetOrAddComponent<SpriteContainerLayer>();
        }
    }

    protected override void Action()
    {
        target.ShiftLayerOrder(sortingOrderShift);
    }
}
