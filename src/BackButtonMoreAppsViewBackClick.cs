/*
 * Allows the back button to be selected only while the more-apps view exists and is not in its
 * pulled state.
 */
using UnityEngine;
using Rentaza.CrossPromo;

public class BackButtonMoreAppsViewBackClick : BackButtonClickButton
{
	protected override bool isSelectable
	{
		get
		{
			return base.isSelectable && MoreAppsView.instance != null && MoreAppsView.instance.state != MoreAppsView.State.Pulled;
		}
	}
}
