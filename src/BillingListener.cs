/*
 * Subscribes its four handlers to the GoogleIABManager events while enabled and forwards each
 * result to SceneReferences.Instance; it keeps no state of its own.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands the billing results to SceneReferences. Only a purchase that succeeded, or an inventory
/// that owns the unlock, unlocks the game.
/// </summary>
public class BillingListener : MonoBehaviour {

	/// <summary>
	/// Each += here is undone in OnDisable, so disabling and enabling again leaves one subscription
	/// per event rather than two.
	/// </summary>
	void OnEnable () {
		GoogleIABManager.purchaseSucceededEvent += purchaseSucceeded;
		GoogleIABManager.purchaseFailedEvent += purchaseFailed;
		GoogleIABManager.purchaseCancelledEvent += purchaseCancelled;
		GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceeded;
	}

	void OnDisable () {
		GoogleIABManager.purchaseSucceededEvent -= purchaseSucceeded;
		GoogleIABManager.purchaseFailedEvent -= purchaseFailed;
		GoogleIABManager.purchaseCancelledEvent -= purchaseCancelled;
		GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceeded;
	}

	void purchaseSucceeded (string sku) {
		// Purchases of any other SKU are ignored.
		if (sku == SceneReferences.UNLOCK_IAB_STRING) {
			SceneReferences.Instance.unlockGame(false);
		}
	}

	void purchaseFailed (string error) {
		SceneReferences.Instance.unlockFailed();
	}

	void purchaseCancelled (string error) {
		SceneReferences.Instance.unlockCancelled();
	}

	void queryInventorySucceeded (List<string> purchases, Dictionary<string, string> prices) {
		string price;
		// The price goes out even when the unlock is not owned; an owned unlock then also calls
		// unlockGame.
		if (prices.TryGetValue(SceneReferences.UNLOCK_IAB_STRING, out price)) {
			SceneReferences.Instance.updatePrice(price);
		}
		if (purchases.Contains(SceneReferences.UNLOCK_IAB_STRING)) {
			SceneReferences.Instance.unlockGame(false);
		}
	}
}
