/*
 * Runs the in-game shop button. A value of 0 from the payment plugin's flag logs one analytics
 * event and starts an in-app purchase. Any other value logs another event and opens the shopping
 * URL in the shared web view. A separate handler shows a popup telling the user to set up card
 * details first.
 */
using UnityEngine;
using RentazaUnityPlugin;

public class ControllerStandaloneShoppingPanel : MonoBehaviour
{
    public delegate void ShoppingPanelExitedCallbackDelegate(bool userPressedBuyButton);
    private ShoppingPanelExitedCallbackDelegate shoppingPanelExitedCallbackDelegate;

    public AudioClip errorSFX;

    public GameObject mainPanelGO;
    public GameObject panelEmailEnteredVersion;
    public GameObject panelEmailNotEnteredVersion;


    private int mathEquationUserEnteredValue;
    private bool isShowing;
    private bool userSubmittedEmail = false;

	private static ControllerStandaloneShoppingPanel _instance;

    public ControllerStandaloneShoppingPanel()
    {
    }

    public static ControllerStandaloneShoppingPanel instance
	{
		get{
			// The scene is searched on first use and the result is cached. If none exists, null is
			// returned and the search runs again next time.
			if(_instance == null) {
				_instance = FindObjectOfType<ControllerStandaloneShoppingPanel>();
            }
			return _instance;
		}
	}

    public void HandleInGameShoppingButtonPress()
    {
            if(0 == RentazaPay.applePayEnabled) {
                GASingleton.LogMenuEvent(GAConstants.ACT_BUY_APPLE_PAY, "InSettings", 0);
                RentazaPay.Purchase();
            } else {
                GASingleton.LogMenuEvent(GAConstants.ACT_BUY_WEBSITE, "InSettings", 0);
                ControllerWebView.instance.Show(ConstantsUIPhase2.amazonShoppingURL,
                                            string.Empty,
                                            string.Empty,
                                            string.Empty);
            }
    }

    public void HandleInGameShoppingButtonPressButNoCreditCard() {
        const string message = "You haven't set up your credit card \ndetails for Apple Pay. \n\nGo to settings and set up your Apple Pay\n account before trying again";
        ControllerPopup.instance.Show(message, true, 3f, false, false, null);
    }
}
