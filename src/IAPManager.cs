/*
 * Sells the coin and pack products through Unity IAP and grants their rewards once the store
 * confirms a purchase. OnEnable clears the stored controller and calls InitializePurchasing, which
 * registers the product IDs and starts UnityPurchasing. The library then calls OnInitialized,
 * which keeps the controller and extension provider in static fields and overwrites the price
 * labels with store prices. A button click goes through buyIAPs to BuyProductID, which only starts
 * the purchase. The result comes back later, either in ProcessPurchase, which passes the ID to
 * addCoinGem, or in OnPurchaseFailed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;


public class IAPManager : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Static, so it is shared by every IAPManager instance. It is set only in OnInitialized and
    /// cleared in OnEnable.
    /// </summary>
    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    public static string kProductIDConsumable = "consumable";
    public static string kProductIDNonConsumable = "nonconsumable";
    public static string kProductIDSubscription = "subscription";

    // Apple App Store-specific product identifier for the subscription product.
    private static string kProductNameAppleSubscription = "com.cook.cookinggamesmay";
    // Google Play Store-specific product identifier for the subscription product.
    private static string kProductNameGooglePlaySubscription = "com.cook.cookinggamesmay";

    /// <summary>
    /// Awake assigns this, so when two managers are live the one that awoke last wins.
    /// </summary>
    public static IAPManager instance { get; set; }

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Holds store prices as strings, appended in OnInitialized in the order
    /// controller.products.all yields them. An unavailable product adds an empty string, so
    /// positions stay aligned with that order.
    /// </summary>
    List<string> localPriceArray = new List<string>();
    /// <summary>
    /// Start and OnInitialized write elements 0 to 5 of both label arrays, so each needs at least
    /// six entries in the inspector; otherwise an IndexOutOfRangeException stops the method part
    /// way.
    /// </summary>
    public Text[] arrayCurrencyText;
    public Text[] arrayPriceText;
    string[] arrayCurrency;
    string _Currency;
    public Text startPackPrice;
    /// <summary>
    /// Shows prices from GameSetting before the store answers, and OnInitialized overwrites them
    /// later. GameSetting.localPriceArray is read at indices 3 to 8, so label 0 shows entry 3 and
    /// label 5 shows entry 8, and that array needs at least nine entries.
    /// </summary>
    void Start()
    {
        for (int i = 0; i < 6; i++)
        {
            arrayCurrencyText[i].text = GameSetting.IAP_Currency;
        }

        arrayPriceText[0].text = GameSetting.localPriceArray[3];
        arrayPriceText[1].text = GameSetting.localPriceArray[4];
        arrayPriceText[2].text = GameSetting.localPriceArray[5];
        arrayPriceText[3].text = GameSetting.localPriceArray[6];
        arrayPriceText[4].text = GameSetting.localPriceArray[7];
        arrayPriceText[5].text = GameSetting.localPriceArray[8];

        if (m_StoreController == null)
        {
        }
    }

    void OnEnable()
    {
        // Clearing the controller makes IsInitialized false, so the call below builds a new
        // configuration and initializes the store again every time the object is enabled.
        m_StoreController = null;
        InitializePurchasing();
    }

    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }

        // BuyProductID can only find IDs registered here. The six coin and pack products are
        // consumable and can be bought repeatedly; the beginner pack is non-consumable.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        builder.AddProduct("com.cook.cookinggamesmay.2500coins", ProductType.Consumable);
        builder.AddProduct("com.cook.cookinggamesmay.4500coins", ProductType.Consumable);
        builder.AddProduct("com.cook.cookinggamesmay.10000coins", ProductType.Consumable);
        builder.AddProduct("com.cook.cookinggamesmay.kitchenpack", ProductType.Consumable);
        builder.AddProduct("com.cook.cookinggamesmay.restaurantpack", ProductType.Consumable);
        builder.AddProduct("com.cook.cookinggamesmay.megachefpack", ProductType.Consumable);
        builder.AddProduct("com.cook.cookinggamesmay.beginnerpack", ProductType.NonConsumable);
        // The subscription is registered under the generic ID with a per-store mapping, and both
        // store entries map to the same string.
        builder.AddProduct(kProductIDSubscription, ProductType.Subscription, new IDs()
        {
            { kProductNameAppleSubscription, AppleAppStore.Name },
            { kProductNameGooglePlaySubscription, GooglePlay.Name },
        });
        // Initialization is asynchronous and reports back through OnInitialized or
        // OnInitializeFailed. Until OnInitialized runs, every buy or restore call only logs a
        // failure.
        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized()
    {
        // Both references are required, because purchases use the controller and restores use the
        // extension provider.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    //click button
    public void buyIAPs(string name)
    {
        // The name argument is not read; the product is chosen by the name of the UI object the
        // EventSystem has selected, so this must run from a click that leaves an object selected.
        // Button names and product IDs differ: for example, the "500Coins" button buys the
        // 2500-coin product. A name that matches no case only plays the click sound.
        SoundManager.instance.SoundButtonClick();

        GameObject buttonPressed = EventSystem.current.currentSelectedGameObject;
        switch (buttonPressed.name)
        {
            case "500Coins":
                BuyProductID("com.cook.cookinggamesmay.2500coins");
                break;
            case "3000Coins":
                BuyProductID("com.cook.cookinggamesmay.4500coins");
                break;
            case "6000Coins":
                BuyProductID("com.cook.cookinggamesmay.10000coins");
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
            default:

                break;
        }
    }

    //add coin/gem
    public void addCoinGem(string name)
    {
        // Grants the reward for a confirmed product ID: 2500, 4500 or 10000 coins for the coin
        // products, 50000 coins and 500 gems for the kitchen pack, 100000 coins and 1000 gems for
        // the restaurant pack, and 200000 coins and 1000 gems for the mega chef pack.
        switch (name)
        {
            case "com.cook.cookinggamesmay.2500coins":
                GameConstan.AddCoin(2500);
                SoundManager.instance.Sound_BuyIAP();
                break;
            case "com.cook.cookinggamesmay.4500coins":
                GameConstan.AddCoin(4500);
                SoundManager.instance.Sound_BuyIAP();
                break;
            case "com.cook.cookinggamesmay.10000coins":
                GameConstan.AddCoin(10000);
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
                // Besides 4000 coins and 25 gems, the starter pack stores is_buy_starter_pack as 1
                // in PlayerPrefs.
                PlayerPrefs.SetInt("is_buy_starter_pack", 1);
                SoundManager.instance.Sound_BuyIAP();

                break;
            default:

                break;
        }
        // Runs after the switch for any name, including the default case, so even an unknown ID
        // sets this flag.
        PlayerPrefs.SetInt("buyAnyThing", 1);
    }

    /// <summary>
    /// Public entry that takes a store ID directly instead of going through button names.
    /// </summary>
    public void BuyProductWithID(string id)
    {
        BuyProductID(id);
    }

    private void BuyProductID(string productId)
    {
        if (IsInitialized())
        {
            // WithID returns null for an ID not registered in InitializePurchasing, which leads to
            // the failure log below.
            Product product = m_StoreController.products.WithID(productId);


            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product id : '{0}'", product.definition.id));
                // Only starts the store flow. Rewards are granted later in ProcessPurchase, and
                // cancellations or errors arrive in OnPurchaseFailed.
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    public void RestorePurchases()
    {

        if (!IsInitialized())
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // Restores are attempted only on iPhone and macOS players; on every other platform this
        // just logs. Restored transactions are delivered through ProcessPurchase like new
        // purchases.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("RestorePurchases started ...");

            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();

            // The callback's bool only reports whether the restore request finished; it carries no
            // products.
            apple.RestoreTransactions((result) => {
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {

        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;

        // _Currency ends up as the currency code of the last available product, and stays null if
        // none is available. For example, if A is available, B is not and C is, the list reads
        // priceA, empty, priceC and the currency is C's.
        foreach (var product in controller.products.all)
        {
            if (product.availableToPurchase)
            {
                _Currency = product.metadata.isoCurrencyCode;

                // The list is not cleared first. If initialization completes again after a later
                // OnEnable, new prices are appended after the old ones, and indices 0 to 5 keep
                // the earlier values.
                localPriceArray.Add(product.metadata.localizedPrice.ToString());
            }
            else localPriceArray.Add("");
        }

        for (int i = 0; i < 6; i++)
        {
            arrayCurrencyText[i].text = _Currency;
        }

        // Label i shows list entry i, so which price lands on which button depends on products.all
        // order matching the label order. At least six products must come back, or these reads
        // throw.
        arrayPriceText[0].text = localPriceArray[0];
        arrayPriceText[1].text = localPriceArray[1];
        arrayPriceText[2].text = localPriceArray[2];
        arrayPriceText[3].text = localPriceArray[3];
        arrayPriceText[4].text = localPriceArray[4];
        arrayPriceText[5].text = localPriceArray[5];
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // Each branch compares the purchased ID ordinally (case-sensitive) and forwards the same
        // string to addCoinGem.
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
        else Debug.Log("Error no product !");

        // Complete tells Unity IAP the transaction is finished. It is returned for every ID,
        // including unmatched ones, so none of them is delivered again.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // Logs the store-specific ID rather than the generic ID used everywhere else.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }
}
