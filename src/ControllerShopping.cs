/*
 * Routes the shop button. Without internet it shows a timed notice. When Apple Pay is set up with
 * a card it buys through RentazaPay; otherwise it opens the shopping site in the web view. Either
 * purchase path logs an analytics event first.
 */
using UnityEngine;

public class ControllerShopping : MonoBehaviour {
    public void HandleShoppingButtonPress() {
        if( !InternetReachabilityChecker.instance.isInternetReachable ) {
            ControllerPopup.instance.Show( Localization.Get( "InternetConnectionRequired" ), true );
            return;
        }

        if( RentazaPay.applePayEnabled == RentazaPay.Status.EnabledWithCreditCard ) {
            GASingleton.LogMenuEvent( GAConstants.ACT_BUY_APPLE_PAY, "InSettings" );
            RentazaPay.Purchase();
        } else {
            GASingleton.LogMenuEvent( GAConstants.ACT_BUY_WEBSITE, "InSettings" );
            ControllerWebView.instance.Show( RentazaConstants.instance.shoppingURL );
        }
    }

    public void HandleApplePayButtonPressButNoCreditCard() {
        ControllerPopup.instance.Show( "You haven't set up your credit card \ndetails for Apple Pay. \n\nGo to settings and set up your Apple Pay\n account before trying again", true, 3f );
    }
}
