/*
 * Handles a promo button press. It logs the click when set up to do so and notifies
 * OnButtonClicked listeners. It then asks the parent gate for approval and opens the stored URL
 * only if the gate reports success.
 */
using UnityEngine;
using System.Collections;
using System;

namespace Rentaza.CrossPromo
{
	public class ButtonActions : MonoBehaviour
	{
		public string url = string.Empty;
		public AnalyticsType analyticsType;
		public string imageName;
		public string sectionName;
		public string appName;

		public static Action<String, String> OnButtonClicked;

		public void OpenURL ()
		{
			if (analyticsType == AnalyticsType.LogMoreAppsClick)
			{
				Analytics.LogMoreAppsClick (imageName);
			}

			// Fire Button Action
			// check for Null
			if (OnButtonClicked != null)
				OnButtonClicked(appName,sectionName);

			// The URL is opened in the callback rather than here, so a failed gate opens nothing.
			ParentGateController.instance.ShowParentGate (OpenURLCallback);
		}

		private void OpenURLCallback (bool wasSuccessful)
		{
			if (analyticsType == AnalyticsType.LogMoreAppsClick)
			{
				if (wasSuccessful)
				{
					Analytics.LogMoreAppsClickAfterParentGate (imageName);
					// Only this analytics path logs the post-gate click and opens after a 0.1
					// second coroutine wait; the None type opens at once.
					StartCoroutine (OpenURLDelayed (url));
				}
			}
			else
			{
				if (wasSuccessful)
				{
					Application.OpenURL (url);
				}
			}
		}

		private IEnumerator OpenURLDelayed (string theURL)
		{
			yield return new WaitForSeconds (0.1f);
			Application.OpenURL (url);
		}

		public enum AnalyticsType
		{
			None,
			LogMoreAppsClick,
		}
	}
}
