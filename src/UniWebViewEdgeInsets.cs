/*
 * Serializable holder for four web-view edge insets, compared by value across all four sides,
 * including through the == and != operators.
 */
using UnityEngine;
using System;

[Serializable]
public class UniWebViewEdgeInsets {

	//The inset distance for the top edge.
	public int top;

	//The inset distance for the left edge.
	public int left;

	//The inset distance for the bottom edge.
	public int bottom;
	
	//The inset distance for the right edge.
	public int right;

	public UniWebViewEdgeInsets(int aTop, int aLeft, int aBottom, int aRight) {
		top = aTop;
		left = aLeft;
		bottom = aBottom;
		right = aRight;
		}

	public override int GetHashCode ()
	{
		// Equal insets always give equal sums, so this stays consistent with Equals; for example,
		// 10,0,10,0 and 0,10,0,10 share hash 20 but compare unequal.
		return top+left+bottom+right;
	}

	public override bool Equals (object obj)
	{
		if (obj == null || GetType ()!= obj.GetType()) {
			return false;
			}

		UniWebViewEdgeInsets inset = (UniWebViewEdgeInsets)obj;
		return (top==inset.top)&&(left==inset.left)&&(bottom==inset.bottom)&&(right==inset.right);
	}

	public static bool operator == (UniWebViewEdgeInsets inset1, UniWebViewEdgeInsets inset2) {
		// Static object.Equals returns true when both sides are null and false when only one is,
		// before it calls the override, so comparing against null never throws.
		return object.Equals (inset1, inset2);
		}
	
	public static bool operator != (UniWebViewEdgeInsets inset1, UniWebViewEdgeInsets inset2) {
		return !object.Equals (inset1, inset2);
		}
}
