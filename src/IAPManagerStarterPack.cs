using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

/// <summary>
/// Unity IAP listener for the starter pack alone. It shows the pack's price, grants its contents
/// and removes its own GameObject after a grant.
/// </summary>
public class IAPManagerStarterPack : MonoBehaviour , IStoreListener
{
    public static string kProductIDConsumable = "consumable";
    public static string kProductIDNonConsumable = "nonconsumable";
    public static string kProductIDSubscription = "subscription"; 

    private static string kProductNameAppleSubscription = "com.cook.cookinggamesmay";
    private static string kProductNameGooglePlaySubscription = "com.cook.cookinggamesmay";

    private static IStoreController m_StoreController;
    private static IExtensionProvider m_StoreExtensionProvider;

    public static IAPManagerStarterPack instance {get;set;}

   
    public Text startPackPrice;

    void Awake()
    {
        instance = this;
    }
    // Use this for initialization
    void Start()
    {
        // Unity's null check also skips a label that has been destroyed.
        if (startPackPrice) {
            // Reads cached slot 9, so GameSetting.localPriceArray needs at least ten entries.
            startPackPrice.text = GameSetting.IAP_Currency + " " + GameSetting.localPriceArray [9];
        }
    }
    void OnEnable()
    {
        // Clearing the controller forces a new UnityPurchasing.Initialize on every enable.
        m_StoreController = null;

        InitializePurchasing();

    }

    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        // Same product id as in IAPManagerGem, and both listeners grant the same rewards for it.
        builder.AddProduct("com.cook.cookinggamesmay.beginnerpack", ProductType.NonConsumable);
      
        builder.AddProduct(kProductIDSubscription, ProductType.Subscription, new IDs() {
            { kProductNameAppleSubscription, AppleAppStore.Name },
            { kProductNameGooglePlaySubscription, GooglePlay.Name },
        });

        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }


    public void buyIAPs()
    {
        BuyProductID("com.cook.cookinggamesmay.beginnerpack");
    }
    /// <summary>
    /// Grants 4000 coins and 25 gems and sets is_buy_starter_pack. Destroy takes effect at the end
    /// of the frame, so the sound call after it still runs.
    /// </summary>
    public void addCoinGem()
    {
    
            GameConstan.AddCoin(4000);
            GameConstan.AddGem(25);
        
        PlayerPrefs.SetInt("is_buy_starter_pack", 1);
        Destroy(gameObject);
        SoundManager.instance.Sound_BuyIAP();
    }

    /* Implement purchases method
    */
    public void BuyProductWithID(string id)
    {
        BuyProductID(id);
    }

    private void BuyProductID(string productId)
    {
        if (IsInitialized())
        {
            // Fetch the Product reference to Buy using the general identifier (the 'id'
            // in the CQ catalog)
            Product product = m_StoreController.products.WithID(productId);

            // If the look up found a product for this device's store and that product
            // is ready to be sold... 
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product id : '{0}'", product.definition.id));
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else {
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }


    // Restore purchases previously made by this customer. Some platforms automatically restore purchases. Apple currently requires explicit purchase restoration for IAP.
    public void RestorePurchases()
    {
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
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) => {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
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

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;


        foreach (Product item in controller.products.all)
        {
            // Only the beginner pack updates the label. If it is unavailable, the cached price
            // from Start stays shown.
            if (item.availableToPurchase && startPackPrice && item.definition.id == "com.cook.cookinggamesmay.beginnerpack")
            {
                    startPackPrice.text = item.metadata.isoCurrencyCode + " " + item.metadata.localizedPrice.ToString();
            }
        }
    }
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);

    }
    /// <summary>
    /// Grants rewards only for the beginner pack id; any other id is just logged.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        if (String.Equals(args.purchasedProduct.definition.id, "com.cook.cookinggamesmay.beginnerpack", StringComparison.Ordinal))
        {
            Debug.Log(string.Format("Success Purchase: Product: '{0}'", args.purchasedProduct.definition.id));
            addCoinGem();
        }
        else
        {
            Debug.Log("Error no product !");
        }

        // Complete is returned for every id, so Unity IAP does not deliver the transaction again.
        return PurchaseProcessingResult.Complete;
    }

    //This is called when a purchase fails.
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }
}
