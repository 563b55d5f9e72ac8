/*
 * Loads a layer's sprite, optionally gives it an additive material, and scales the plane so the
 * sprite covers the layer's size. Its color property hides the renderer whenever alpha is zero.
 */
using UnityEngine;

public class AESpriteFootage : AEFootage
{
    public AESpriteFootage()
    {
    }

    public override void SetMaterial()
    {
        // The resource path is the images folder plus the layer's extension-less source name. If
        // no sprite is found there, only a warning is logged and the plane is left as it was.
        string url = _anim.imagesFolder + _layer.sourceNoExt;
        Sprite sprite = Resources.Load<Sprite>(url);
        if (sprite != null)
        {
            switch (this.blending)
            {
                case AELayerBlendingType.ADD:
                    plane.GetComponent<SpriteRenderer>().material = new Material(Shader.Find("Particles/Additive"));
                    break;
            }

            plane.GetComponent<SpriteRenderer>().sprite = sprite;

            // Scale is layer size divided by sprite bounds: a 200-wide layer on a sprite 2 units
            // wide gives an x scale of 100.
            w = _layer.width / sprite.bounds.size.x;

            h = _layer.height / sprite.bounds.size.y;

            plane.localScale = new Vector3(w, h, 1);
        }
        else
            Debug.LogWarning("Affter Effect: Texture " + url + " not found");
    }

    public override Color color
    {
        get
        {
            
            return plane.GetComponent<SpriteRenderer>().color;
        }

        set
        {

            // Zero alpha still stores the color but disables the renderer, so the getter reports
            // the transparent color. Any other alpha turns the renderer back on.
            if (value.a == 0f)
            {
                plane.GetComponent<SpriteRenderer>().color = value;
                plane.GetComponent<SpriteRenderer>().enabled = false;
            }
            else
            {
                plane.GetComponent<SpriteRenderer>().enabled = true;
                plane.GetComponent<SpriteRenderer>().color = value;
            }
        }
    }
}
