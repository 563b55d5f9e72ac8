/*
 * Serializable composition data: size, timing and an ordered layer list. Its bulk methods pass
 * each call on to every non-null layer.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class AECompositionTemplate
{
    public int id;
    public float width;
    public float heigh;
    public float duration;
    public int totalFrames;
    public float frameDuration;

    public List<AELayerTemplate> layers = new List<AELayerTemplate>();

    public void EmptyList()
    {
        // Null entries are skipped instead of throwing, and layers are visited in list order. The
        // three methods below follow the same pattern.
        foreach (var layer in layers)
        {
            if (layer == null)
                continue;
            layer.EmptyList();
        }
    }

	public void FillDictionary()
	{
		foreach (var layer in layers)
		{
			if (layer == null)
				continue;
			layer.FillDictionary();
		}
	}

    public void EmptySecondList()
    {
        foreach (var layer in layers)
        {
            if (layer == null)
                continue;
            layer.EmptySecondList();
        }
    }
	public void FillSecondDictionary()
	{
		foreach (var layer in layers)
		{
			if (layer == null)
				continue;
			layer.FillSecondDictionary();
		}
	}


    public void addLayer(AELayerTemplate layer)
    {
        // Appends with no null or duplicate check; the bulk methods later step over null entries.
        layers.Add(layer);
    }

    public AELayerTemplate GetLayer(int index)
    {
        // The index is 1-based: GetLayer(1) returns layers[0], while 0 or a value above Count
        // makes the list throw ArgumentOutOfRangeException.
        index--;
            return layers[index];
    }
}
