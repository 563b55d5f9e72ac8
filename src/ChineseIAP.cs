/*
 * Shows an unlock popup backed by the KTInApp plugin. Purchase and Restore first pass the parent
 * gate, then call the store. When the plugin reports success for purchaseId, a shared flag is set,
 * the popup hides and the callback given to Show runs. Store handlers are attached shortly after
 * enable and detached on disable, and the play-mode checks keep edit-mode runs from touching the
 * store.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Rentaza;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class ChineseIAP : MonoSingleton<ChineseIAP> {

	private const string PURCHASE_ID_PREFIX = "UnlockApp";

	public string purchaseId;

	/// <summary>
	/// Shared unlock flag, set true only when a purchase or restore of purchaseId succeeds.
	/// </summary>
	[NonSerialized] public static PersistentBool inAppUnlocked = new PersistentBool("UnlockedIAPKey", false);

	/// <summary>
	/// Set by Show; each call replaces the previous callback.
	/// </summary>
	private Action callback;

	public GameObject canvas;
	public Image popupDesign;
	public Sprite popupDesignSprite;

	public Vector2 purchaseButtonPosition;
	public RectTransform purchaseButton;

	public bool automaticPurchaseId = true;

	void Start() {
		if(!Application.isPlaying) return;

		// Hides the popup at start so it appears only through Show.
		Hide();

		popupDesign.sprite = popupDesignSprite;
		purchaseButton.localPosition = new Vector3(purchaseButtonPosition.x,
			purchaseButtonPosition.y, purchaseButton.localPosition.z);
	}

	public void Show(Action callback) {
		this.callback = callback;
		canvas.SetActive(true);
	}

	public void Hide() {
		canvas.SetActive(false);
	}

	private void RaiseCallback() {
		if(callback != null) {
			callback();
		}
	}

	void OnEnable() {
		if(!Application.isPlaying) return;
		
		StartCoroutine(SetupInAppIds());
	}

	void OnDisable() {
		if(!Application.isPlaying) return;

		// Detaches the handlers SetupInAppIds attached, so enabling again does not subscribe them
		// twice.
		KTInApp.SharedController().KTPurchaseSuccessful -= PurchaseSuccessful;
		KTInApp.SharedController().KTPurchaseFailed -= PurchaseFailed;
		KTInApp.SharedController().KTRestorePurchaseSuccessful -= RestoreSuccessful;
		KTInApp.SharedController().KTRestorePurchaseFailed -= RestoreFailed;
	}

	private IEnumerator SetupInAppIds() {
		// Plugin setup waits briefly, and events raised before the handlers below are attached go
		// unhandled.
		yield return new WaitForSeconds(0.3f);

		string[] inappIds = new string[1] { purchaseId };
		string[] names = new string[1] { "Bundle purchase" };

		KTInApp.SharedController().InitializeInApps(inappIds, names, true, true);

		KTInApp.SharedController().KTPurchaseSuccessful += PurchaseSuccessful;
		KTInApp.SharedController().KTPurchaseFailed += PurchaseFailed;
		KTInApp.SharedController().KTRestorePurchaseSuccessful += RestoreSuccessful;
		KTInApp.SharedController().KTRestorePurchaseFailed += RestoreFailed;
	}

	private void PurchaseSuccessful(string productId) {
		print("purchase success of " + productId);

		// Success events for other product ids are only logged.
		if(productId == purchaseId) {
			inAppUnlocked.value = true;

			Hide();
			RaiseCallback();
		}
	}

	private void PurchaseFailed(string error) {
		print("purchase failed with error " + error);
	}

	private void RestoreFailed(string error) {
		print("restore failed with error " + error);
	}

	private void RestoreSuccessful(string productId) {
		print("restore success of " + productId);

		if(productId == purchaseId) {
			inAppUnlocked.value = true;

			Hide();
			RaiseCallback();
		}
	}

	public void Purchase() {
		Debug.Log(purchaseId);
		ParentGateController.instance.ShowParentGate(ActualPurchase);
	}

	private void ActualPurchase(bool successful) {
		if(successful) {
			// Calls the store only when the parent gate reports success.
			KTInApp.SharedController().Purchase(purchaseId, null);
		}
	}

	public void Restore() {
		ParentGateController.instance.ShowParentGate(ActualRestore);
	}

	private void ActualRestore(bool successful) {
		if(successful) {
			// Restores only after the gate passes; results arrive through the restore handlers.
			KTInApp.SharedController().RestorePurchases();
		}
	}
}
