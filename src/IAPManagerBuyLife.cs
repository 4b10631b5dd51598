/*
 * Sells the life upgrade and the starter pack through Unity IAP and applies their effects to the
 * UI and saved data. OnEnable clears the static controller and calls InitializePurchasing, which
 * registers two products plus a subscription. OnInitialized then stores the controller and
 * extension provider and fills the life and starter pack price labels. A click reaches
 * BuyProductID through buyIAPs, which first requires an internet connection. The store result
 * returns through ProcessPurchase to addCoinGem, or through OnPurchaseFailed. These static fields
 * are separate from IAPManager's, so each class initializes the store with itself as the listener.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;


public class IAPManagerBuyLife : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Shared by all IAPManagerBuyLife instances and reset on every OnEnable.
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

    public static IAPManagerBuyLife instance { get; set; }

    private void Awake()
    {
        instance = this;
    }

    List<string> localPriceArray = new List<string>();
    string _Currency;
    /// <summary>
    /// Every Text reference is checked before use, but buttonBuy is not. When startPackPrice is
    /// assigned, buying the starter pack destroys this object.
    /// </summary>
    public Text lifePrice;
    public Text lifeCurrency;
    public Text numberLife;
    public GameObject buttonBuy;
    public Text startPackPrice;
    void Start()
    {
        // The life labels get GameSetting values only when SkeletonIRVExample.HasInternet()
        // returns true. The life price reads entry 10, so GameSetting.localPriceArray needs at
        // least eleven entries.
        if (SkeletonIRVExample.HasInternet())
        {
            if (lifeCurrency)
            {
                lifeCurrency.text = GameSetting.IAP_Currency;
            }
            if (lifePrice)
            {
                lifePrice.text = GameSetting.localPriceArray[10];
            }
        }
        if (startPackPrice)
        {
            // Set whether or not there is a connection, as the currency, a space and entry 9: for
            // example, "USD" and "2.99" give "USD 2.99".
            startPackPrice.text = GameSetting.IAP_Currency + " " + GameSetting.localPriceArray[9];
        }
        if (m_StoreController == null)
        {
        }
    }

    void OnEnable()
    {
        // Clearing the controller forces InitializePurchasing to configure and initialize the
        // store again on each enable.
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

        // Both are non-consumable. The starter pack is also registered by IAPManager, under that
        // class's own listener.
        builder.AddProduct("com.cook.cookinggamesmay.upgradelifes", ProductType.NonConsumable);
        builder.AddProduct("com.cook.cookinggamesmay.beginnerpack", ProductType.NonConsumable);
        builder.AddProduct(kProductIDSubscription, ProductType.Subscription, new IDs()
        {
            { kProductNameAppleSubscription, AppleAppStore.Name },
            { kProductNameGooglePlaySubscription, GooglePlay.Name },
        });
        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    //click button
    public void buyIAPs(string name)
    {
        SoundManager.instance.SoundButtonClick();

        // The connection check comes after the click sound. Without a connection no purchase is
        // attempted and a popup is shown instead.
        if (!SkeletonIRVExample.HasInternet())
        {
            GameSetting.showNoInternetPopup();
            return;
        }

        // The name argument is ignored. The selected button's name picks the product: ButtonBuy
        // buys the life upgrade and btnBuyStarterPack buys the starter pack.
        GameObject buttonPressed = EventSystem.current.currentSelectedGameObject;
        switch (buttonPressed.name)
        {
            case "ButtonBuy":
                BuyProductID("com.cook.cookinggamesmay.upgradelifes");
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
        switch (name)
        {
            case "com.cook.cookinggamesmay.upgradelifes":
                // numberLife is optional, but buttonBuy is used without a check and must be
                // assigned for this case.
                if (numberLife)
                {
                    numberLife.text = "5";
                }
                buttonBuy.SetActive(false);
                PlayerPrefs.SetInt("is_buy_life", 1);
                SoundManager.instance.Sound_BuyIAP();

                // Besides showing 5 and hiding the buy button, the upgrade sets two PlayerPrefs
                // flags and adds 5 hearts. It then refreshes TopBarMap if an instance exists.
                PlayerPrefs.SetInt("BoostShopHeart", 1);
                GameConstan.AddHeart(5);
                if (TopBarMap.instance)
                {
                    TopBarMap.instance.updateHeart();
                }

                break;
            case "com.cook.cookinggamesmay.beginnerpack":
                GameConstan.AddCoin(4000);
                GameConstan.AddGem(25);
                PlayerPrefs.SetInt("is_buy_starter_pack", 1);
                SoundManager.instance.Sound_BuyIAP();
                if (startPackPrice)
                {
                    // Unity destroys the object at the end of the frame, so the rest of this case
                    // still runs.
                    Destroy(gameObject);
                }

                // Calls GameManage.instance.GameWin() when the win panel is active in the
                // hierarchy. Otherwise it calls GameLost.intance.BackMap() when the lose panel is
                // active; with neither active, nothing more happens.
                if (GameManage.instance && GameManage.instance._gameWin.activeInHierarchy)
                {
                    GameManage.instance.GameWin();
                }
                else if (GameManage.instance && GameManage.instance._gameLose.activeInHierarchy)
                {
                    GameLost.intance.BackMap();
                }

                break;
            default:

                break;
        }
    }

    public void BuyProductWithID(string id)
    {
        BuyProductID(id);
    }

    private void BuyProductID(string productId)
    {
        if (IsInitialized())
        {
            Product product = m_StoreController.products.WithID(productId);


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
        else
        {
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    public void RestorePurchases()
    {

        // Same restore logic as IAPManager. Restored non-consumable purchases come back through
        // ProcessPurchase.
        if (!IsInitialized())
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("RestorePurchases started ...");

            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();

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

        // Builds the list as IAPManager does: an empty string for each unavailable product, and
        // the currency from the last available one. The list is never cleared, so entries 0 and 1
        // keep the first initialization's prices.
        foreach (var product in controller.products.all)
        {
            if (product.availableToPurchase)
            {
                _Currency = product.metadata.isoCurrencyCode;

                localPriceArray.Add(product.metadata.localizedPrice.ToString());
            }
            else localPriceArray.Add("");
        }

        if (lifeCurrency)
        {
            lifeCurrency.text = _Currency;
        }
        if (lifePrice)
        {
            // Entry 0 is taken as the life upgrade and entry 1 as the starter pack, which relies
            // on products.all order. Fewer than two products makes these reads throw.
            lifePrice.text = localPriceArray[0];
        }
        if (startPackPrice)
        {
            startPackPrice.text = _Currency + " " + localPriceArray[1];
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // Unlike IAPManager, an unmatched purchase logs its ID before the error message.
        if (String.Equals(args.purchasedProduct.definition.id, "com.cook.cookinggamesmay.upgradelifes", StringComparison.Ordinal))
        {
            Debug.Log(string.Format("Success Purchase: Product: '{0}'", args.purchasedProduct.definition.id));
            addCoinGem("com.cook.cookinggamesmay.upgradelifes");
        }
        else if (String.Equals(args.purchasedProduct.definition.id, "com.cook.cookinggamesmay.beginnerpack", StringComparison.Ordinal))
        {
            Debug.Log(string.Format("Success Purchase: Product: '{0}'", args.purchasedProduct.definition.id));
            addCoinGem("com.cook.cookinggamesmay.beginnerpack");
        }
        else
        {
            Debug.Log(args.purchasedProduct.definition.id);
            Debug.Log("Error no product !");
        }

        // Complete is returned for every ID, so an unmatched purchase is finished without any
        // effect.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }
}
