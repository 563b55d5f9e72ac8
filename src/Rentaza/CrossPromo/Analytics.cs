/*
 * Static helpers that turn cross-promotion and pop-up events into GASingleton.LogEvent calls under
 * two categories, some also writing a Debug.Log line. More-apps click events carry a toy label
 * from BRILELORManager's unlocked flag, and their numeric value is the app-open count from
 * SessionCounter. Button-shown, opened, closed and test events send 0 instead. Each parent-gate
 * variant builds the same data as its plain version but appends "_G" to the action. That lets a
 * click before the gate and one after it be told apart.
 */
using UnityEngine;

namespace Rentaza.CrossPromo
{
	public class Analytics : MonoBehaviour
	{
		private const string CROSS_PROMOTION_CATEGORY = "CrossPromotion";
		private const string POP_UP_CATEGORY = "PopUp";

		private const string TOY_USED_LABEL = "ToyUsed";
		private const string TOY_NOT_USED_LABEL = "ToyNotUsed";
		private const string TOY_UNKNOWN_LABEL = "ToyUnknown";

		public static bool toysHaveEverBeenUsed;

		public static void LogMoreAppsClick (string theImageName)
		{
			// Stays ToyUnknown when no BRILELORManager exists; otherwise unlocked decides used or not
			// used.
			string theToyUsedString = TOY_UNKNOWN_LABEL;
			if (BRILELORManager.instance != null)
			{
				if (BRILELORManager.instance.unlocked)
				{
					theToyUsedString = TOY_USED_LABEL;
				}
				else
				{
					theToyUsedString = TOY_NOT_USED_LABEL;
				}
			}

			Debug.Log ("Analytics, More Apps Click, " + theImageName);
			GASingleton.LogEvent (CROSS_PROMOTION_CATEGORY, theImageName, theToyUsedString, SessionCounter.numberOfTimesAppHasBeenOpened);
		}

		/// <summary>
		/// The toy label follows the same rule as LogMoreAppsClick; only the action changes, so
		/// image "img" is logged as "img_G".
		/// </summary>
		public static void LogMoreAppsClickAfterParentGate (string theImageName)
		{
			string theToyUsedString = TOY_UNKNOWN_LABEL;
			if (BRILELORManager.instance != null)
			{
				if (BRILELORManager.instance.unlocked)
				{
					theToyUsedString = TOY_USED_LABEL;
				}
				else
				{
					theToyUsedString = TOY_NOT_USED_LABEL;
				}
			}

			string theActionLabel = theImageName + "_G";

			Debug.Log ("Analytics, More Apps Click after parent gate , " + theImageName);
			GASingleton.LogEvent (CROSS_PROMOTION_CATEGORY, theActionLabel, theToyUsedString, SessionCounter.numberOfTimesAppHasBeenOpened);
		}

		public static void MoreAppsButtonShown ()
		{
			// Sends an empty label and a value of 0, unlike the click events, which carry the
			// session count.
			GASingleton.LogEvent (CROSS_PROMOTION_CATEGORY, "MoreAppsButtonShown", string.Empty, 0);
		}

		public static void MoreAppsOpened (string theImageName)
		{
			// The image name is folded into the action, so image "img" gives the action
			// "MoreAppsOpened_img".
			string theAction = "MoreAppsOpened_" + theImageName;

			Debug.Log (theAction);
			GASingleton.LogEvent (CROSS_PROMOTION_CATEGORY, theAction, string.Empty, 0);
		}

		public static void MoreAppsClosed ()
		{
			GASingleton.LogEvent (CROSS_PROMOTION_CATEGORY, "MoreAppsClosed", string.Empty, 0);
		}

		public static void LogTestID (int theID)
		{
			// The id travels as label text, so id 7 is logged as the string "7".
			GASingleton.LogEvent (CROSS_PROMOTION_CATEGORY, "TestID", theID.ToString (), 0);
		}

		public static void LogTestGroup (string theGroup)
		{
			Debug.Log ("Test Group " + theGroup);
			GASingleton.LogEvent (CROSS_PROMOTION_CATEGORY, "TestGroup", theGroup, 0);
		}

		public static void LogPopUpShown (PromotionData.Type thePromotionType)
		{
			// The promotion type's enum name becomes the label under a fixed action text.
			GASingleton.LogEvent (POP_UP_CATEGORY, "Pop Up Pushed", thePromotionType.ToString (), 0);
		}

		public static void LogPopUpExit (PromotionData.Type thePromotionType, string theImageName, PopUpExitType theExitType)
		{
			// A type named T and image "img" give the action "T_img"; the exit type's enum name
			// becomes the label.
			string theActionLabel = thePromotionType.ToString () + "_" + theImageName;
			string theExitTypeString = theExitType.ToString ();

			Debug.Log ("Analytics, Pop Up Exit, " + theImageName);
			GASingleton.LogEvent (POP_UP_CATEGORY, theActionLabel, theExitTypeString, SessionCounter.numberOfTimesAppHasBeenOpened);
		}

		public static void LogPopUpExitAfterParentGate (PromotionData.Type thePromotionType, string theImageName, PopUpExitType theExitType)
		{
			string theActionLabel = thePromotionType.ToString () + "_" + theImageName + "_G";
			string theExitTypeString = theExitType.ToString ();

			Debug.Log ("Analytics, Pop Up Exit after parent gate, " + theImageName);
			GASingleton.LogEvent (POP_UP_CATEGORY, theActionLabel, theExitTypeString, SessionCounter.numberOfTimesAppHasBeenOpened);
		}

		#region State
		/// <summary>
		/// Each member's name is what gets logged, through ToString, so renaming a member changes
		/// the logged text.
		/// </summary>
		public enum PopUpExitType
		{
			XOut,
			Action1,
			Action2,
			Cancel,
			EmailSubmitted
		}
		#endregion
	}
}
