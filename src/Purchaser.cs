/*
 * Sells in-app cash packs and an ad-removal unlock through Unity IAP. The store controller and
 * extension provider are static, so the first Purchaser's Start initializes the store and later
 * instances reuse it and only refresh their price labels. The store calls back through
 * IStoreListener: OnInitialized keeps the references and fills in localized prices, and
 * ProcessPurchase adds cash or records the no-ads unlock in GameData. Balance labels refresh on
 * each purchase and on MoreCashDialog's UpdateCashDel, which this component subscribes to while
 * enabled.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class Purchaser : MonoBehaviour, IStoreListener
{
	/// <summary>
	/// These are static, so they survive scene loads and every Purchaser shares one store
	/// connection. IsInitialized needs both to be set.
	/// </summary>
	private static IStoreController m_StoreController;
	private static IExtensionProvider m_StoreExtensionProvider;

	/// <summary>
	/// Store product ids. ProcessPurchase and UpdateProductsPrice match them ordinally, so case and
	/// spelling must agree with the store listing.
	/// </summary>
	private static string productId15kCash = "com.dordalix.highwaycitymotorcycletrafficriderracing.cash15k";
	private static string productId50kCash = "com.dordalix.highwaycitymotorcycletrafficriderracing.cash50k";
	private static string productId100kCash = "com.dordalix.highwaycitymotorcycletrafficriderracing.cash100k";
	private static string productId250kCash = "com.dordalix.highwaycitymotorcycletrafficriderracing.cash250k";
	private static string productIdRemoveAds = "com.dordalix.highwaycitymotorcycletrafficriderracing.noads";

	public Text textCurrentCash;

	public Button btnBuyRemoveAds;

	public Text textProductRemoveAds;

	public Text textProduct15k;
	public Text textProduct50k;
	public Text textProduct100k;
	public Text textProduct250k;

	/// <summary>
	/// Read from GameData in Start. UpdateProductsPrice treats it like a store receipt for ad
	/// removal.
	/// </summary>
	private bool noAdsPurchased;

	void Start()
	{

		noAdsPurchased = GameData.GetNoAds ();

		// A null controller means initialization has not yet succeeded, so it starts here and the
		// prices fill in later in OnInitialized. Otherwise the existing controller's prices are
		// shown at once.
		if (m_StoreController == null)
		{
			InitializePurchasing ();
		}else{
			UpdateProductsPrice ();
		}

	}

	/// <summary>
	/// Keeps the cash label current when MoreCashDialog pays an ad reward, but only while this
	/// component is enabled.
	/// </summary>
	void OnEnable(){
		MoreCashDialog.UpdateCashDel += UpdateCash;
	}

	void OnDisable(){
		MoreCashDialog.UpdateCashDel -= UpdateCash;
	}

	public void InitializePurchasing()
	{
		// Stops the products from being registered again once the store is ready.
		if (IsInitialized())
		{
			return;
		}
		// The cash packs are consumables that can be bought again and again. Ad removal is
		// non-consumable, so the store keeps its receipt.
		var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		builder.AddProduct(productId15kCash, ProductType.Consumable);
		builder.AddProduct(productId50kCash, ProductType.Consumable);
		builder.AddProduct(productId100kCash, ProductType.Consumable);
		builder.AddProduct(productId250kCash, ProductType.Consumable);
		builder.AddProduct(productIdRemoveAds, ProductType.NonConsumable);

		// Asynchronous: this instance is the listener, so OnInitialized or OnInitializeFailed runs
		// on it later.
		UnityPurchasing.Initialize(this, builder);	
	}

	private bool IsInitialized()
	{
		// Both references arrive together in OnInitialized.
		return m_StoreController != null && m_StoreExtensionProvider != null;
	}

	/// <summary>
	/// The Buy methods are button handlers, and each one passes a single product id to
	/// BuyProductID.
	/// </summary>
	public void Buy15kCash(){
		BuyProductID (productId15kCash);
	}

	public void Buy50kCash(){
		BuyProductID (productId50kCash);
	}

	public void Buy100kCash(){
		BuyProductID (productId100kCash);
	}

	public void Buy250kCash(){
		BuyProductID (productId250kCash);
	}

	public void BuyRemoveAds(){		
		BuyProductID (productIdRemoveAds);
	}

	void BuyProductID(string productId)
	{
		// The click plays before any check, so it sounds even when the purchase cannot start.
		SoundManager.instance.PlayClipButton();

		//If Purchasing has been initialized ...
		if (IsInitialized())
		{
			//... look up the Product reference with the general product identifier and the Purchasing 
			//system's products collection.
			Product product = m_StoreController.products.WithID(productId);

			//If the look up found a product for this device's store and that product is ready to be sold ... 
			if (product != null && product.availableToPurchase)
			{
				Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));//... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed asynchronously.
				m_StoreController.InitiatePurchase(product);
			}
			// Otherwise ...
			else
			{
				//... report the product look-up failure situation  
				Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
			}
		}
		//Otherwise ...
		else
		{
			//... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or retrying initialization.
			Debug.Log("BuyProductID FAIL. Not initialized.");
		}
	}

	// Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
	// Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
	public void RestorePurchases()
	{
		SoundManager.instance.PlayClipButton();

		// If Purchasing has not yet been set up ...
		if (!IsInitialized())
		{
			// ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
			Debug.Log("RestorePurchases FAIL. Not initialized.");
			return;
		}

		// If we are running on an Apple device ... 
		if (Application.platform == RuntimePlatform.IPhonePlayer ||
			Application.platform == RuntimePlatform.OSXPlayer)
		{
			// ... begin restoring purchases
			Debug.Log("RestorePurchases started ...");

			// Fetch the Apple store-specific subsystem.
			var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions> ();

			// Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
			// the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
			apple.RestoreTransactions((result) => {
				// The first phase of restoration. If no more responses are received on ProcessPurchase then 
				// no purchases are available to be restored.
				Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
			});
		}
		// Otherwise ...
		else
		{
			// We are not running on an Apple device. No work is necessary to restore purchases.
			Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
		}
	}


	//  
	// --- IStoreListener
	//


	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{		
		// Purchasing has succeeded initializing. Collect our Purchasing references.
		Debug.Log("OnInitialized: PASS");

		// Overall Purchasing system, configured with products for this application.
		m_StoreController = controller;
		// Store specific subsystem, for accessing device-specific store features.
		m_StoreExtensionProvider = extensions;

		// Prices exist only once the controller does, so the labels on the first Purchaser are
		// filled in here.
		UpdateProductsPrice ();


	}


	public void OnInitializeFailed(InitializationFailureReason error)
	{
		// Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
		Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
	}


	/// <summary>
	/// Grants the item by product id. Example: a saved balance of 7,250 plus the 50k pack stores
	/// 57,250 and refreshes the label. Complete is returned for every id, recognized or not, so the
	/// store treats each purchase as finished.
	/// </summary>
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
		// A consumable product has been purchased by this user.
		if (String.Equals(args.purchasedProduct.definition.id, productId15kCash, StringComparison.Ordinal))
		{
			// Each cash branch rereads the saved balance before adding, so cash credited elsewhere
			// is kept.
			Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
			// The consumable item has been successfully purchased, add 15000 cash to the player's balance.

			int cashAmount = GameData.GetCash ();
			cashAmount += 15000;
			GameData.SetCash (cashAmount);
			UpdateCash ();

		}
		else if (String.Equals(args.purchasedProduct.definition.id, productId50kCash, StringComparison.Ordinal)) {
			Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
			int cashAmount = GameData.GetCash ();
			cashAmount += 50000;
			GameData.SetCash (cashAmount);
			UpdateCash ();
		}
		else if (String.Equals(args.purchasedProduct.definition.id, productId100kCash, StringComparison.Ordinal)) {
			Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
			int cashAmount = GameData.GetCash ();
			cashAmount += 100000;
			GameData.SetCash (cashAmount);
			UpdateCash ();
		}
		else if (String.Equals(args.purchasedProduct.definition.id, productId250kCash, StringComparison.Ordinal)) {
			Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
			int cashAmount = GameData.GetCash ();
			cashAmount += 250000;
			GameData.SetCash (cashAmount);
			UpdateCash ();
		}
		// A non-consumable product has been purchased by this user.
		else if (String.Equals(args.purchasedProduct.definition.id, productIdRemoveAds, StringComparison.Ordinal))
		{
			Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
			// The non-consumable item has been successfully purchased, grant this item to the player.

			GameData.SetNoAds(true);

			// Saved to GameData for later launches and also set on the static AdsManager flag.
			AdsManager.noAdsPurchased = true;

			// This is the same state UpdateProductsPrice sets when a receipt or the saved flag
			// exists. The label reads 00.00 and the Button component is disabled, which stops
			// clicks.
			textProductRemoveAds.text = "00.00";
			btnBuyRemoveAds.enabled = false;
		}
		// Or ... an unknown product has been purchased by this user.
		else
		{
			Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
		}

		// Return a flag indicating whether this product has completely been received, or if the application needs 
		// to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
		// saving purchased products to the cloud, and when that save is delayed. 
		return PurchaseProcessingResult.Complete;
	}


	/// <summary>
	/// Logs the store-specific id and the reason only, leaving the balance and labels untouched.
	/// </summary>
	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
		// A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
		// this reason with the user to guide their troubleshooting actions.
		Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
	}

	/// <summary>
	/// Writes the saved balance with group separators. An unassigned label is first looked up by
	/// the CashValueText tag.
	/// </summary>
	void UpdateCash(){	

		if (textCurrentCash == null) {
			Debug.Log ("finding missing text");
			textCurrentCash = GameObject.FindGameObjectWithTag ("CashValueText").GetComponent<Text> ();
		}

		textCurrentCash.text = GameData.GetCash ().ToString ("n0");
	}

	/// <summary>
	/// Needs m_StoreController to be set, so it runs only after initialization. Each product the
	/// store returned writes its localized price into the matching label, and unknown ids are
	/// skipped.
	/// </summary>
	void UpdateProductsPrice(){

		foreach (Product product in m_StoreController.products.all) {

			if (String.Equals(product.definition.id, productId15kCash, StringComparison.Ordinal))
			{
				textProduct15k.text = product.metadata.localizedPriceString;

			}
			else if (String.Equals(product.definition.id, productId50kCash, StringComparison.Ordinal)) {
				textProduct50k.text = product.metadata.localizedPriceString;

			}
			else if (String.Equals(product.definition.id, productId100kCash, StringComparison.Ordinal)) {
				textProduct100k.text = product.metadata.localizedPriceString;

			}else if (String.Equals(product.definition.id, productId250kCash, StringComparison.Ordinal)) {
				textProduct250k.text = product.metadata.localizedPriceString;

			}else if (String.Equals(product.definition.id, productIdRemoveAds, StringComparison.Ordinal)) {
				textProductRemoveAds.text = product.metadata.localizedPriceString;

				// A store receipt or the saved no-ads flag overrides the price just written.
				if (product.hasReceipt || noAdsPurchased) {
					textProductRemoveAds.text = "00.00";
					btnBuyRemoveAds.enabled = false;
				}
			}
		}
	}
}
