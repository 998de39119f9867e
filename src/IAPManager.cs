using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using TMPro;
using DG.Tweening;

public class IAPManager : MonoBehaviour, IStoreListener
{
	/// <summary>
	/// Instance creates a host object when none exists. AddComponent runs Awake at once, which
	/// fills _instance before it is returned.
	/// </summary>
	private static IAPManager _instance = null;
	public static IAPManager Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject container = new GameObject("IAPManager");
				container.AddComponent<IAPManager>();
			}

			return _instance;
		}
	}

	void Awake()
	{
		// The latest Awake wins, and any earlier instance is replaced without a check.
		_instance = this;
	}

	public Transform noAdsParentPanel;
	public Transform btnRestore;
	public TMP_Text price1;
	public TMP_Text price2;
	public TMP_Text price3;
	public TMP_Text price4;
	public TMP_Text price5;
	public TMP_Text price6;

	void Start(){
		
		// The controller is static, so it survives scene reloads and initialisation runs only
		// once.
		if (m_StoreController == null)
		{
			InitializePurchasing(); 
		}

		// The restore button is hidden by zero scale, not deactivated.
		btnRestore.transform.localScale = new Vector3 (0f,0f,0f);
	}

	private static IStoreController m_StoreController;          // The Unity Purchasing system.
	private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.
	public void InitializePurchasing() 
	{
		if (IsInitialized())
		{
			return;
		}

		var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

		// These IDs must match the ones in ProcessPurchase and in the price lookup in
		// OnInitialized. Coins are consumable; noads is non-consumable, so the store keeps its
		// receipt.
		builder.AddProduct("com.lannovex.worduniversity.coin1", ProductType.Consumable);
		builder.AddProduct("com.lannovex.worduniversity.coin2", ProductType.Consumable);
		builder.AddProduct("com.lannovex.worduniversity.coin3", ProductType.Consumable);
		builder.AddProduct("com.lannovex.worduniversity.coin4", ProductType.Consumable);
		builder.AddProduct("com.lannovex.worduniversity.coin5", ProductType.Consumable);
		builder.AddProduct("com.lannovex.worduniversity.noads", ProductType.NonConsumable);
		UnityPurchasing.Initialize (this, builder);
	}


	private bool IsInitialized()
	{
		// Both fields are set together in OnInitialized.
		return m_StoreController != null && m_StoreExtensionProvider != null;
	}


	public void BuyCoin1()
	{
		BuyProductID("com.lannovex.worduniversity.coin1");
	}

	public void BuyCoin2()
	{
		BuyProductID("com.lannovex.worduniversity.coin2");
	}

	public void BuyCoin3()
	{
		BuyProductID("com.lannovex.worduniversity.coin3");
	}

	public void BuyCoin4()
	{
		BuyProductID("com.lannovex.worduniversity.coin4");
	}

	public void BuyCoin5()
	{
		BuyProductID("com.lannovex.worduniversity.coin5");
	}

	public void BuyNoAds()
	{
		BuyProductID("com.lannovex.worduniversity.noads");
	}

	/// <summary>
	/// Precondition: OnInitialized has already run; before that m_StoreController is null.
	/// </summary>
	public ProductCollection GetProductInfo(){
		return m_StoreController.products;
	}

	public void BuyProductID(string productId)
	{
		if (IsInitialized())
		{
			// WithID returns null for an ID the store was not configured with.
			Product product = m_StoreController.products.WithID(productId);

			// If the look up found a product for this device's store and that product is ready to be sold ... 
			if (product != null && product.availableToPurchase)
			{
				Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
				m_StoreController.InitiatePurchase(product);
			}

			else
			{
				Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
			}
		}

		else
		{
			Debug.Log("BuyProductID FAIL. Not initialized. HELLO");
		}
	}
	public void RestorePurchases()
	{
		// If Purchasing has not yet been set up ...
		if (!IsInitialized())
		{
			// ... report the situation and stop restoring.
			Debug.Log("RestorePurchases FAIL. Not initialized.");
			return;
		}

		// If we are running on an Apple device ... 
		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
		{
			// ... begin restoring purchases
			Debug.Log("RestorePurchases started ...");

			// Fetch the Apple store-specific subsystem.
			var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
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

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		// Purchasing has succeeded initializing. Collect our Purchasing references.
		Debug.Log("OnInitialized: PASS");

		// Overall Purchasing system, configured with products for this application.
		m_StoreController = controller;
		// Store specific subsystem, for accessing device-specific store features.
		m_StoreExtensionProvider = extensions;

		// On every initialisation, a noads receipt re-applies no-ads and hides its panel.
		if (m_StoreController.products.WithID ("com.lannovex.worduniversity.noads").hasReceipt) {
			noAdsParentPanel.localScale = new Vector3 (0f, 0f, 0f);
			GameControlScript.instance.BOUGHT_ADS = true;
			GameControlScript.instance.Save ();
		}

		var product = GetProductInfo ();
		// If any products exist, all six IDs are assumed present; a missing one makes WithID
		// return null here.
		if (product.all.Length > 0) {
			price1.text = product.WithID ("com.lannovex.worduniversity.coin1").metadata.localizedPriceString;
			price2.text = product.WithID ("com.lannovex.worduniversity.coin2").metadata.localizedPriceString;
			price3.text = product.WithID ("com.lannovex.worduniversity.coin3").metadata.localizedPriceString;
			price4.text = product.WithID ("com.lannovex.worduniversity.coin4").metadata.localizedPriceString;
			price5.text = product.WithID ("com.lannovex.worduniversity.coin5").metadata.localizedPriceString;
			price6.text = product.WithID ("com.lannovex.worduniversity.noads").metadata.localizedPriceString;
		} 

	}


	public void OnInitializeFailed(InitializationFailureReason error)
	{
		// Purchasing set-up has not succeeded. Check error for reason.
		Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
	}


	/// <summary>
	/// Returns Complete for every product, including unrecognised ones, so none of them is
	/// delivered again.
	/// </summary>
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
		// A consumable product has been purchased by this user.
		if (String.Equals(args.purchasedProduct.definition.id, "com.lannovex.worduniversity.coin1", StringComparison.Ordinal))
		{
			// Coins per pack: coin1 240, coin2 720, coin3 1340, coin4 2940, coin5 6240.
			OpenCoinDialog (240, false);
		}
		else if (String.Equals(args.purchasedProduct.definition.id, "com.lannovex.worduniversity.coin2", StringComparison.Ordinal))
		{
			OpenCoinDialog (720, false);
		}
		else if (String.Equals(args.purchasedProduct.definition.id, "com.lannovex.worduniversity.coin3", StringComparison.Ordinal))
		{
			OpenCoinDialog (1340, false);
		}
		else if (String.Equals(args.purchasedProduct.definition.id, "com.lannovex.worduniversity.coin4", StringComparison.Ordinal))
		{
			OpenCoinDialog (2940, false);
		}
		else if (String.Equals(args.purchasedProduct.definition.id, "com.lannovex.worduniversity.coin5", StringComparison.Ordinal))
		{
			OpenCoinDialog (6240, false);
		}
		// Or ... a non-consumable product has been purchased by this user.
		else if (String.Equals(args.purchasedProduct.definition.id, "com.lannovex.worduniversity.noads", StringComparison.Ordinal))
		{
			OpenCoinDialog (0, true);
		}
			// Or ... an unknown product has been purchased by this user.
		else
		{
			Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
		}

		// Return a flag indicating that this product has completely been received.
		return PurchaseProcessingResult.Complete;
	}

	public void OpenCoinDialog(int how_many, bool isNoAds, int diagID = 0)
	{
		// Load runs first so the Save below writes current values back.
		GameControlScript.instance.Load ();
		// The noads path returns early and shows no dialog.
		if (isNoAds) {
			GameControlScript.instance.BOUGHT_ADS = true;
			noAdsParentPanel.transform.localScale = new Vector3 (0f, 0f, 0f);
			GameControlScript.instance.Save ();
			return;
		}
		GameControlScript.instance.CloseDialog (diagID, true, false);
		// These Find calls need all of the named dialog objects to be active in the scene.
		GameObject.Find ("BonusCollectDialog").transform.localScale = new Vector3 (1f, 1f, 1f);
		GameObject.Find ("BonusCollectDialogBG").transform.localScale = new Vector3 (1f, 1f, 1f);
		GameObject.Find ("CoinAmountText").GetComponent<TMP_Text> ().text = how_many.ToString ();
		GameObject.Find ("CoinAmountImage").transform.DOScale (new Vector3 (0.5f, 0.5f, 1f), 1.25f).SetDelay (1.5f);
		// AddCoins runs only when the move completes, after 1.5 s of delay plus 1.25 s of tween,
		// which is 2.75 s.
		GameObject.Find ("CoinAmountImage").transform.DOMove (GameObject.Find ("DiamondImage").transform.position, 1.25f).SetEase (Ease.InOutBack, 0.5f).SetDelay (1.5f).OnComplete (() => {
			GameControlScript.instance.AddCoins (how_many);
		});
		// This Save runs before AddCoins, while the tween is still pending.
		GameControlScript.instance.Save ();
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
		// A product purchase attempt did not succeed. Check failureReason for more detail.
		Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
	}
}
