using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Lazily created singleton that wires Google Play billing events to the purchase flow: purchase,
/// then consume, then queue the receipt for server verification.
/// </summary>
public class IAPManager {

	private static IAPManager _singleton;
	private bool _iabBillingSupportedEventRecieved = false;
	private List<GoogleSkuInfo> _products = null;
	private bool _gettingProductList = false;

	const int _popupCantPurchase = 10;
	const int _popupPurchaseCanceled = 11;
	const int _popupPurchaseFailed = 12;

	// since iOS will only allow one popup at a time, track this
	int _etcPopupID = -1;

	// make default constructor private to avoid instantiation
	private IAPManager() {
		// Handlers are subscribed once, in the private constructor, so a second instance would
		// receive every billing event twice.
		GoogleIABManager.purchaseSucceededEvent += iabPurchaseSuccess;
		GoogleIABManager.purchaseFailedEvent += iabPurchaseFailed;
		GoogleIABManager.consumePurchaseFailedEvent += iabConsumeFailure;
		GoogleIABManager.consumePurchaseSucceededEvent += iabConsumeSuccess;
		GoogleIABManager.queryInventorySucceededEvent += iabRecievedProductList;
		GoogleIABManager.queryInventoryFailedEvent += iabProductListFailure;
		GoogleIABManager.billingSupportedEvent += iabBillingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent += iabBillingNotSupportedEvent;

		EtceteraAndroidManager.alertButtonClickedEvent += alertButtonClicked;

		// The first fetch only calls init; the product query itself runs once the
		// billing-supported event arrives.
		FetchAppStoreProducts();
	}

	// singleton initialization
	public static IAPManager instance { 
		get {
			if (_singleton == null) {
				_singleton = new IAPManager();	
			}
			return _singleton;
		}
	}

	public System.Collections.ObjectModel.ReadOnlyCollection<GoogleSkuInfo> GetDownloadedProducts() {
		// An empty list is reported as null, so callers need only one check.
		if (_products == null || _products.Count <= 0) {
			return null;
		}
		return _products.AsReadOnly();
	}

	//---------------------------------------------------------------------

	private void iabBillingSupportedEvent() {
		Debug.Log("iabBillingSupportedEvent");
		// The flag is cleared before the refetch, otherwise the guard in FetchAppStoreProducts
		// would return early and the inventory query would never run.
		_gettingProductList = false;
		_iabBillingSupportedEventRecieved = true;
		FetchAppStoreProducts();
	}

	private void iabBillingNotSupportedEvent(string message) {
		Debug.Log("iabBillingNotSupportedEvent");
		_gettingProductList = false;
		_products = null;
		_iabBillingSupportedEventRecieved = false;
	}

	private void iabRecievedProductList(List<GooglePurchase> oldPurchases, List<GoogleSkuInfo> newProducts) {
		// Purchases still owned from earlier sessions are consumed here, which leads to
		// iabConsumeSuccess and credits them like new purchases.
		if (oldPurchases != null && oldPurchases.Count > 0) {
			Debug.Log("consuming old products. Count: " + oldPurchases.Count);
			foreach (GooglePurchase old in oldPurchases) {
				GoogleIAB.consumeProduct(old.productId);
			}
		}

		Debug.Log("received total products: " + newProducts.Count);
		_products = newProducts;
		_gettingProductList = false;
	}

	private void iabProductListFailure(string msg) {
		Debug.Log("failed to receive products: " + msg);
		_gettingProductList = false;
	}

	public void FetchAppStoreProducts() {
		if (_products != null && _products.Count > 0) {
			// we already did the work for this request, don't do it again
			return;
		}
		
		// The flag is cleared by every billing callback (supported, not supported, inventory
		// success or failure), so at most one init or query is ever in flight.
		if (_gettingProductList) {
			// we're already doing a fetch, dont do it again
			return;
		}

		_gettingProductList = true; // reset in the callbacks

		if (!_iabBillingSupportedEventRecieved) {
			string publicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

			//Initializes the Google In-App Billing cycle. should be called at the start of things.
			GoogleIAB.init(publicKey);	
		}
		
		else {

			string[] identifiers = ShopDataManager.realMoneyProductIdentifiers;

			GoogleIAB.queryInventory(identifiers);
		}
	}

	public bool CanMakePayments() {
		bool canMakePayments = false;

		// With no product list yet, this starts a fetch and refuses the purchase; the player can
		// retry once the list arrives.
		if (_products == null || _products.Count <= 0) {
			FetchAppStoreProducts();
			return false;
		}

		canMakePayments = (_products.Count > 0);

		return canMakePayments;
	}
	
	public void BuyAppStoreProduct(string identifier) {
		BuyAppStoreProduct_Android(identifier);
	}

	private void BuyAppStoreProduct_Android(String identifier) {
		if (CanMakePayments()) {
			// find the sku to get the purchaseToken
			GoogleSkuInfo product = null;
			foreach(GoogleSkuInfo i in _products) {
				if (i.productId == identifier) {
					product = i;
					break;
				}
			}

			if (product != null) {
				string processingText = Language.Has("ProcessingIAP", "RoarMessages") ? Language.Get("ProcessingIAP", "RoarMessages") : "Processing";
				LoadingWindow.instance.ShowText(processingText);
				// Only the purchase is started here; currency is credited later, after the consume
				// succeeds and the server accepts the receipt.
				GoogleIAB.purchaseProduct(product.productId, string.Empty);
			} else {
				Debug.Log("unable to find product: " + identifier);
			}
		} else {
			// Records which alert is showing, so alertButtonClicked can tell its own popup apart.
			_etcPopupID = _popupCantPurchase;
			EtceteraAndroid.showAlert (Language.Get("UnableToPurchaseTryAgainDlgTitle", "ShopUI"),Language.Get("UnableToPurchaseTryAgainDlgMsg", "ShopUI"), Language.Get("Ok", "CommonStrings"));
		}
	}

	private void BuyProduct_DEV(String identifier) {
		// create a pending iap entry
		IAPPendingEntry pendingEntry = new IAPPendingEntry(identifier, GetTerraAmountForProductIdentifier(identifier), IAPPendingEntry.pendingEntryStatus.developer);
		
		// add it into playerprefs so if player exists before the callback happens, we can try to reverify upon reentry into the app.
		PlayerData.instance.AddPendingIAPEntry(pendingEntry);

		// inform the user we are trying to verify:
		string verifyingText = Language.Has("VerifyingIAP", "RoarMessages") ? Language.Get("VerifyingIAP", "RoarMessages") : "Verifying Purchase";
		LoadingWindow.instance.ShowText(verifyingText);

		// send the request and try to force an update
		IAPVerificationQueue.Instance.ForceVerification(pendingEntry, (bool obj) => {
			LoadingWindow.instance.Enable(false);
		});
	}

	/// <summary>
	/// Returns the base amount plus the bonus at the same index, so the three ShopDataManager
	/// arrays must stay aligned; for example, amount 100 with bonus 20 gives 120. An unknown id
	/// returns -1.
	/// </summary>
	private int GetTerraAmountForProductIdentifier(string id) {
		for (int i = 0; i < ShopDataManager.realMoneyProductIdentifiers.Length; ++i) {
			if (ShopDataManager.realMoneyProductIdentifiers[i] == id) {
				return ShopDataManager.realMoneyProductTerraAmounts[i] + ShopDataManager.realMoneyProductTerraBonus[i];
			}
		}
		return -1;
	}

	private void alertButtonClicked( string tappedButtonLabel ) {
		// check if this is our popup, as quick as we can
		if (_etcPopupID == -1) {
			return;
		}

		// Any button press on a tracked popup clears the id; the button label is not checked.
		_etcPopupID = -1;
	}

	//---------------------------------------------------------------------------

	private void iabConsumeSuccess(GooglePurchase transaction) {
		// Consumption, not purchase success, is where the entry is recorded, so a purchase that is
		// never consumed is never credited.
		Debug.Log("iabConsumeSuccess: " + transaction.productId);

		// create a pending iap entry
		IAPPendingEntry pendingEntry = new IAPPendingEntry(transaction.productId, GetTerraAmountForProductIdentifier(transaction.productId),
		                                                        transaction.packageName, transaction.orderId, 
		                                                        transaction.developerPayload, transaction.type, 
		                                                        transaction.purchaseToken, transaction.signature, 
		                                                        transaction.originalJson);

		// add it into playerprefs so if player exists before the callback happens, we can try to reverify upon reentry into the app.
		PlayerData.instance.AddPendingIAPEntry(pendingEntry);

		// inform the user we are trying to verify:
		string verifyingText = Language.Has("VerifyingIAP", "RoarMessages") ? Language.Get("VerifyingIAP", "RoarMessages") : "Verifying Purchase";
		LoadingWindow.instance.ShowText(verifyingText);

		// send the request and try to force an update
		IAPVerificationQueue.Instance.ForceVerification(pendingEntry, (bool obj) => {
			LoadingWindow.instance.Enable(false);
		});
	}
	
	private void iabConsumeFailure(string message) {
		Debug.Log("iabConsumeFailure: " + message);
	}
	
	private void iabPurchaseFailed(string message) {
		LoadingWindow.instance.Enable(false);
		_etcPopupID = _popupPurchaseFailed;
		EtceteraAndroid.showAlert (Language.Get("InAppPurchaseFailedDlgTitle", "ShopUI"),Language.Get("InAppPurchaseFailedDlgMsg", "ShopUI"), Language.Get("Ok", "CommonStrings"));
		Debug.Log("iabPurchaseFailed: " + message);
	}
	
	private void iabPurchaseSuccess(GooglePurchase transaction) {
		Debug.Log("iabPurchaseSuccess: " + transaction.productId);
		
		// Comsuming makes it so that you can buy that item again.
		GoogleIAB.consumeProduct(transaction.productId);
	}
}
