// Stand-in for the Sprite Mask plugin: SpriteMask (masks the sprites under a transform).
using UnityEngine;

/// <summary>
/// A mask shape: updateSprites gives every sprite under the given transform the stenciled material
/// that draws it only inside the mask.
/// </summary>
public class SpriteMask : MonoBehaviour
{
    public void updateSprites(Transform root)
    {
        if (root == null)
            return;
        Material masked = new Material(Shader.Find("SpriteMask/Sprite"));
        masked.SetFloat("_Stencil", 1f);
        foreach (SpriteRenderer sprite in root.GetComponentsInChildren<SpriteRenderer>(true))
        {
            if (sprite.gameObject != gameObject)
                sprite.sharedMaterial = masked;
        }
    }
}
