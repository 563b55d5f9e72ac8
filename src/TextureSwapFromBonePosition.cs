/*
 * Picks a renderer's texture by using a bone's local z position as a list index.
 */
using UnityEngine;
using System.Collections.Generic;

public class TextureSwapFromBonePosition : MonoBehaviour
{

    public Renderer rendererToChange;
    public Transform bone;
    public List<Texture> textures;
    private int currentIndex;
    private int lastIndex;

    void Start()
    {

    }

    void LateUpdate()
    {
        lastIndex = currentIndex;
        // The cast truncates toward zero, so z 2.9 gives 2; both indices start at 0, so nothing is
        // set until the index first changes.
        currentIndex = (int)bone.localPosition.z;

        if(currentIndex != lastIndex)
        {
            SetTexture(currentIndex);
        }
    }

    void SetTexture(int theIndex)
    {
        // Clamps into the list, so index 5 with three textures uses texture 2; the list needs an
        // entry.
        if(theIndex < 0)
        {
            theIndex = 0;
        }
        else if(theIndex > textures.Count - 1)
        {
            theIndex = textures.Count - 1;
        }
  
        rendererToChange.material.mainTexture = textures[theIndex];
    }

    public int GetCurrentIndex()
    {
        return currentIndex;
    }

    public int GetLastIndex()
    {
        return lastIndex;
    }
}
