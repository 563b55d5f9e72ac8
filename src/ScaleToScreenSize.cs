/*
 * Adjusts an object's scale once, at Start, by how far DeviceUtils.aspectRatio is from 4:3, either
 * on every axis or on x alone, and can then divide its children's x scale by the same factor.
 */
using UnityEngine;

public class ScaleToScreenSize : MonoBehaviour
{
	// normal/stretch means object will be scaled depending if device is tablet or phone
	// donotstretch means object scale will remain the same all depending if phone or tablet
	public enum Type {Stretch, DoNotStretch};
	public Type type;
	
	public bool cancelSizingOnChildren;
	
	void Start()
	{
		// The factor is the ratio over 4:3; for example an aspect ratio of 1.778 gives about
		// 1.333, and 1.5 gives about 1.125.
		var scaling = DeviceUtils.aspectRatio / 1.3333f;

		if(Mathf.Abs(DeviceUtils.aspectRatio - (4f/3)) < 0.05f)
			return;

		//4:3 ratio, we dont need to scale, this is what we made the game in
		if(type == Type.DoNotStretch)
		{
			//do not scale-stretch on the x axis to keep everything proportional
			(this.transform.localScale) *= scaling;
		}
		else if(type == Type.Stretch)
		{
			//scale on the x but keep y, this scales it depending if the device is tablet or phone
			var scale = this.transform.localScale;
			scale.x *= scaling;
			this.transform.localScale = scale;
		}

		// Dividing only x restores a child's width, but under DoNotStretch the parent's y and z
		// scaling still reach the child.
		if(cancelSizingOnChildren)
		{
			//scaling on the children cancels out the scaling on the parent
			//scaling the children x by the same ratio as the parent cancels it out
			for(var i = 0; i < this.transform.childCount; ++i)
			{
				var child = this.transform.GetChild(i);
				var scale = child.localScale;
				scale.x /= scaling;
				child.localScale = scale;
			}
		}
	}
}
