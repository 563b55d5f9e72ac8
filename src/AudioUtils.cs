/*
 * Returns the clip's length in seconds, or the fallback when no clip is given.
 */
using UnityEngine;

public static class AudioUtils {
	
	public static float GetLengthIfNotNull(this AudioClip clip, float defaultValue = 1f) {
		if(clip != null) {
			return clip.length;
		}
		return defaultValue;
	}

}
