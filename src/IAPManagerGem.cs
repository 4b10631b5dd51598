/*
 * Sells gem and coin packs through Unity IAP and shows their local prices on six shop labels. Each
 * enable clears the shared store controller and registers the catalogue again. The store then
 * calls OnInitialized, which caches the controller and overwrites the GameSetting prices that
 * Start showed with live store prices. A button press goes through buyIAPs, which maps the pressed
 * object's name to a product ID, and then BuyProductID, which opens the store's purchase flow. The
 * store reports the outcome through ProcessPurchase, which routes the product ID to addCoinGem to
 * grant rewards, or through OnPurchaseFailed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class IAPManagerGem : MonoBehaviour , IStoreListener
{
    public static string kProductIDConsumable = "consumable";
    public static string kProductIDNonConsumable = "nonconsumable";
    /// <summary>
    /// kProductIDSubscription serves as the catalogue ID of the subscription product registered in
    /// InitializePurchasing.
    /// </summary>
    public static string kProductIDSubscription = "subscription"; 

    /// <summary>
    /// Store-specific IDs that InitializePurchasing maps the subscription to on the Apple App Store
    /// and Google Play; both stores get the same string.
    /// </summary>
    private static string kProductNameAppleSubscription = "com.cook.cookinggamesmay";
    private static string kProductNameGooglePlaySubscription = "com.cook.cookinggamesmay";

    /// <summary>
    /// Static, so every IAPManagerGem shares one controller; IsInitialized needs both this and the
    /// extension provider to be set, and only OnInitialized sets them.
    /// </summary>
    private static IStoreController m_StoreController;
    private static IExtensionProvider m_StoreExtensionProvider;

    /// <summary>
    /// Set in Awake, so it refers to the most recently awakened instance.
    /// </summary>
    public static IAPManagerGem instance {get;set;}

    /// <summary>
    /// Both label arrays need at least six elements, because Start and OnInitialized write indices
    /// 0 to 5 directly and a shorter array throws IndexOutOfRangeException.
    /// </summary>
    public Text[] arrayCurrencyText;
    public Text[] arrayPriceText;
    private string[] arrayCurrency;
    /// <summary>
    /// Currency code of the last purchasable product seen in OnInitialized, shown on all six
    /// currency labels.
    /// </summary>
    private string _Currency;
    /// <summary>
    /// Appended to on each OnInitialized callback and not cleared in this class, so the labels
    /// always read the entries from the first callback at positions 0 to 5.
    /// </summary>
    private List<string> localPriceArray = new List<string>();

    void Awake()
    {
        instance = this;
    }
    // Use this for initialization
    void Start()
    {
        // Shows cached values until the store answers; price labels 3 to 5 take GameSetting
        // entries 6, 7 and 8, so label 3 shows cached price 6, unlike the live list, where label 3
        // shows entry 3.
        for (int i = 0; i < 6; i++)
        {
            arrayCurrencyText[i].text = GameSetting.IAP_Currency;
        }

        arrayPriceText[0].text = GameSetting.localPriceArray[0];
        arrayPriceText[1].text = GameSetting.localPriceArray[1];
        arrayPriceText[2].text = GameSetting.localPriceArray[2];
        arrayPriceText[3].text = GameSetting.localPriceArray[6];
        arrayPriceText[4].text = GameSetting.localPriceArray[7];
        arrayPriceText[5].text = GameSetting.localPriceArray[8];
    }
    void OnEnable()
    {
        // Clearing the controller makes IsInitialized return false, so each enable registers the
        // catalogue with the store again instead of returning early.
        m_StoreController = null;

        InitializePurchasing();

    }

    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }

        // Registration is asynchronous: UnityPurchasing.Initialize returns at once, and the result
        // arrives later through OnInitialized or OnInitializeFailed, with this object as the
        // listener.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // The six consumables can be bought repeatedly; the beginner pack is non-consumable, so
        // the store records it as owned after one purchase.
        builder.AddProduct("com.cook.cookinggamesmay.5gems", ProductType.Consumable);
        builder.AddProduct("com.cook.cookinggamesmay.45gems", ProductType.Consumable);
        builder.AddProduct("com.cook.cookinggamesmay.100gems", ProductType.Consumable);
        builder.AddProduct("com.cook.cookinggamesmay.kitchenpack", ProductType.Consumable);
        builder.AddProduct("com.cook.cookinggamesmay.restaurantpack", ProductType.Consumable);
        builder.AddProduct("com.cook.cookinggamesmay.megachefpack", ProductType.Consumable);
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
    /// <summary>
    /// Chooses the product from the name of the UI object the EventSystem has selected, normally
    /// the button just clicked, so scene button names must match these cases. For example, the
    /// button named 30Gems buys the 45gems product. A name that matches no case buys nothing, and
    /// the click sound has already played either way.
    /// </summary>
    public void buyIAPs(string name)
    {
        SoundManager.instance.SoundButtonClick();

        switch (UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.name)
        {
            case "5Gems":
                BuyProductID("com.cook.cookinggamesmay.5gems");
                break;
            case "30Gems":
                BuyProductID("com.cook.cookinggamesmay.45gems");
                break;
            case "60Gems":
                BuyProductID("com.cook.cookinggamesmay.100gems");
                break;
            case "juniorpack":
                BuyProductID("com.cook.cookinggamesmay.kitchenpack");
                break;
            case "masterpack":
                BuyProductID("com.cook.cookinggamesmay.restaurantpack");
                break;
            case "sounspack":
                BuyProductID("com.cook.cookinggamesmay.megachefpack");
                break;
            case "btnBuyStarterPack":
                BuyProductID("com.cook.cookinggamesmay.beginnerpack");
                break;
        }
    }
    /// <summary>
    /// Grants the reward for a product ID and is called from ProcessPurchase; for example, the
    /// restaurant pack adds 100000 coins and 1000 gems. The beginner pack also saves
    /// is_buy_starter_pack = 1. The buyAnyThing flag is set after the switch, so it is saved even
    /// for an ID that matches no case and grants nothing.
    /// </summary>
    public void addCoinGem(string name)
    {
        switch (name)
        {
            case "com.cook.cookinggamesmay.5gems":
                GameConstan.AddGem(5);
                SoundManager.instance.Sound_BuyIAP();
                break;
            case "com.cook.cookinggamesmay.45gems":
                GameConstan.AddGem(45);
                SoundManager.instance.Sound_BuyIAP();
                break;
            case "com.cook.cookinggamesmay.100gems":
                GameConstan.AddGem(100);
                SoundManager.instance.Sound_BuyIAP();
                break;
            case "com.cook.cookinggamesmay.kitchenpack":
                GameConstan.AddCoin(50000);
                GameConstan.AddGem(500);
                SoundManager.instance.Sound_BuyIAP();
                break;
            case "com.cook.cookinggamesmay.restaurantpack":
                GameConstan.AddCoin(100000);
                GameConstan.AddGem(1000);
                SoundManager.instance.Sound_BuyIAP();
                break;
            case "com.cook.cookinggamesmay.megachefpack":
                GameConstan.AddCoin(200000);
                GameConstan.AddGem(1000);
                SoundManager.instance.Sound_BuyIAP();
                break;
            case "com.cook.cookinggamesmay.beginnerpack":
                GameConstan.AddCoin(4000);
                GameConstan.AddGem(25);
                PlayerPrefs.SetInt("is_buy_starter_pack", 1);
                SoundManager.instance.Sound_BuyIAP();
                break;
           
        }
        PlayerPrefs.SetInt("buyAnyThing", 1);
    }

    /* Implement purchases method
    */
    public void BuyProductWithID(string id)
    {
        // Lets callers pass a catalogue ID directly, bypassing the button-name mapping in buyIAPs.
        BuyProductID(id);
    }

    /// <summary>
    /// Starts a purchase only when the store is initialized and the ID names a product that is
    /// available on this device; otherwise it only logs. Success here only opens the store's
    /// purchase flow, and rewards are granted later in ProcessPurchase.
    /// </summary>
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
                Debug.Log("Product failed");
            }
        }
        else {
            Debug.Log("Product init failed.");
        }
    }

    // Restore purchases previously made by this customer. Some platforms automatically restore purchases. Apple currently requires explicit purchase restoration for IAP.
    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            Debug.Log("RestorePurchases failed.");
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            // ... begin restoring purchases
            Debug.Log("RestorePurchases starting");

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
            Debug.Log("RestorePurchases failed. Not supported on this platform. Current = " + Application.platform);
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

        // Builds one price string per product in the order of controller.products.all, adding an
        // empty string for a product that cannot be bought here so that positions still follow
        // that order.
        foreach (Product item in controller.products.all)
        {
            if (item.availableToPurchase)
            {
                // Overwritten on each purchasable product, so the last one decides the currency
                // shown on every label.
                _Currency = item.metadata.isoCurrencyCode;
                localPriceArray.Add(item.metadata.localizedPrice.ToString());
            }
            else localPriceArray.Add("");
        }

        for (int i = 0; i < 6; i++)
        {
            arrayCurrencyText[i].text = _Currency;
        }

        // Only the first six entries reach a label; any further products are priced but not shown
        // here.
        arrayPriceText[0].text = localPriceArray[0];
        arrayPriceText[1].text = localPriceArray[1];
        arrayPriceText[2].text = localPriceArray[2];
        arrayPriceText[3].text = localPriceArray[3];
        arrayPriceText[4].text = localPriceArray[4];
        arrayPriceText[5].text = localPriceArray[5];
    }
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);

    }
    /// <summary>
    /// Called by the store for each completed purchase, including purchases restored on Apple
    /// devices. Each known ID is compared ordinally, logged and passed unchanged to addCoinGem. The
    /// coin IDs checked here have no case in addCoinGem, so for them only buyAnyThing is set.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // A consumable product has been purchased by this user.
        if (String.Equals(args.purchasedProduct.definition.id, "com.cook.cookinggamesmay.5gems", StringComparison.Ordinal))
        {
            Debug.Log(string.Format("Success Purchase: Product: '{0}'", args.purchasedProduct.definition.id));

            addCoinGem("com.cook.cookinggamesmay.5gems");
        }
        else if (String.Equals(args.purchasedProduct.definition.id, "com.cook.cookinggamesmay.45gems", StringComparison.Ordinal))
        {
            Debug.Log(string.Format("Success Purchase: Product: '{0}'", args.purchasedProduct.definition.id));

            addCoinGem("com.cook.cookinggamesmay.45gems");
        }
        else if (String.Equals(args.purchasedProduct.definition.id, "com.cook.cookinggamesmay.100gems", StringComparison.Ordinal))
        {
            Debug.Log(string.Format("Success Purchase: Product: '{0}'", args.purchasedProduct.definition.id));

            addCoinGem("com.cook.cookinggamesmay.100gems");
        }
        else if (String.Equals(args.purchasedProduct.definition.id, "com.cook.cookinggamesmay.2500coins", StringComparison.Ordinal))
        {
            Debug.Log(string.Format("Success Purchase: Product: '{0}'", args.purchasedProduct.definition.id));

            addCoinGem("com.cook.cookinggamesmay.2500coins");
        }
        else if (String.Equals(args.purchasedProduct.definition.id, "com.cook.cookinggamesmay.4500coins", StringComparison.Ordinal))
        {
            Debug.Log(string.Format("Success Purchase: Product: '{0}'", args.purchasedProduct.definition.id));

            addCoinGem("com.cook.cookinggamesmay.4500coins"); 
        }
        else if (String.Equals(args.purchasedProduct.definition.id, "com.cook.cookinggamesmay.10000coins", StringComparison.Ordinal))
        {
            Debug.Log(string.Format("Success Purchase: Product: '{0}'", args.purchasedProduct.definition.id));

            addCoinGem("com.cook.cookinggamesmay.10000coins");
        }
        else if (String.Equals(args.purchasedProduct.definition.id, "com.cook.cookinggamesmay.kitchenpack", StringComparison.Ordinal))
        {
            Debug.Log(string.Format("Success Purchase: Product: '{0}'", args.purchasedProduct.definition.id));

            addCoinGem("com.cook.cookinggamesmay.kitchenpack");
        }
        else if (String.Equals(args.purchasedProduct.definition.id, "com.cook.cookinggamesmay.restaurantpack", StringComparison.Ordinal))
        {
            Debug.Log(string.Format("Success Purchase: Product: '{0}'", args.purchasedProduct.definition.id));

            addCoinGem("com.cook.cookinggamesmay.restaurantpack");
        }
        else if (String.Equals(args.purchasedProduct.definition.id, "com.cook.cookinggamesmay.megachefpack", StringComparison.Ordinal))
        {
            Debug.Log(string.Format("Success Purchase: Product: '{0}'", args.purchasedProduct.definition.id));

            addCoinGem("com.cook.cookinggamesmay.megachefpack");
        } 
        else if (String.Equals(args.purchasedProduct.definition.id, "com.cook.cookinggamesmay.beginnerpack", StringComparison.Ordinal))
        {
            Debug.Log(string.Format("Success Purchase: Product: '{0}'", args.purchasedProduct.definition.id));

            addCoinGem("com.cook.cookinggamesmay.beginnerpack");
        }
        else
        {
            Debug.Log("Error no product !");
        }

        // Returning Complete tells Unity IAP that the transaction is finished, so the store does
        // not deliver it again; this also happens for an ID that matched no branch.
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
