// Stand-in for the After Effects player plugin: AEFootage (the object that shows one layer of an animation).
using UnityEngine;

/// <summary>
/// One layer on screen: this object takes the layer's position, rotation and scale, and its child
/// plane holds the image, offset by the layer's pivot.
/// </summary>
public abstract class AEFootage : MonoBehaviour
{
    public AfterEffectAnimation _anim;
    public AELayerTemplate _layer;
    public Transform plane;
    public AELayerBlendingType blending;
    public float w = 1f;
    public float h = 1f;

    public abstract void SetMaterial();

    public abstract Color color { get; set; }

    public void Init(AELayerTemplate layer, AfterEffectAnimation anim, int sortingOrder)
    {
        _layer = layer;
        _anim = anim;
        blending = layer.blending;

        GameObject planeObject = new GameObject("plane");
        plane = planeObject.transform;
        plane.SetParent(transform, false);
        planeObject.AddComponent<SpriteRenderer>().sortingOrder = sortingOrder;
        SetMaterial();
    }

    /// <summary>
    /// Shows the layer as it is at the given frame, or hides it where the layer has no frames.
    /// </summary>
    public void GoToFrame(int frame)
    {
        AEFrameTemplate state = _layer != null ? _layer.GetFrame(frame) : null;
        if (state == null)
        {
            gameObject.SetActive(false);
            return;
        }
        gameObject.SetActive(true);

        // After Effects counts y downwards and rotates clockwise.
        transform.localPosition = new Vector3(state.position.x, -state.position.y, transform.localPosition.z);
        transform.localRotation = Quaternion.Euler(0f, 0f, -state.rotation);
        transform.localScale = new Vector3(state.scale.x, state.scale.y, 1f);
        plane.localPosition = new Vector3(_layer.width / 2f - state.pivot.x, state.pivot.y - _layer.height / 2f, 0f);

        Color c = color;
        c.a = state.opacity;
        color = c;
    }
}
