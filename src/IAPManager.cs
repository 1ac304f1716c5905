/*
 * Sells three consumable gem packs through Unity Purchasing, with this component as the store
 * listener. Start begins initialization only while the static controller is null, so the store is
 * set up once and shared by every instance. Buy methods pass an ID to BuyProductID, which starts a
 * purchase only after OnInitialized has stored both references. The store answers asynchronously
 * in ProcessPurchase, which adds the gems, turns ads off and refreshes the display, or in
 * OnPurchaseFailed, which only logs.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;


public class IAPManager : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Static, so the references set by OnInitialized outlive a scene change and are seen by every
    /// instance.
    /// </summary>
    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    /// <summary>
    /// These IDs are registered with the builder and compared in ProcessPurchase; the names give
    /// the gem amount that each ID grants.
    /// </summary>
    public static string gems_20 = "offer_1";
    public static string gems_40 = "offer_2";
    public static string gems_60 = "offer_3";

    private ScoreManager scoreManager;
    AdsController adsController;

    private static string kProductNameAppleSubscription = "com.unity3d.subscription.new";
    private static string kProductNameGooglePlaySubscription = "com.unity3d.subscription.original";

    void Start()
    {
        // Skips a second initialization when an earlier instance already has a controller.
        if (m_StoreController == null)
        {
            InitializePurchasing();
        }

        scoreManager = GetComponent<ScoreManager>();
        adsController = GetComponent<AdsController>();
    }

    public void InitializePurchasing()
    {
        // Both references must be set; if initialization failed they stay null and the next Start
        // tries again.
        if (IsInitialized())
        {
            return;
        }

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Consumable type lets the same pack be bought again and credited each time.
        builder.AddProduct(gems_20, ProductType.Consumable);
        builder.AddProduct(gems_40, ProductType.Consumable);
        builder.AddProduct(gems_60, ProductType.Consumable);


        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void BuyOffer_1()
    {
        BuyProductID(gems_20);
    }
    public void BuyOffer_2()
    {
        BuyProductID(gems_40);
    }
    public void BuyOffer_3()
    {
        BuyProductID(gems_60);
    }

    public void BuyNonConsumable()
    {
    }

    public void BuySubscription()
    {
    }

    /// <summary>
    /// Has no effect before initialization or when the ID is unknown or not available to buy.
    /// Otherwise the result arrives later in ProcessPurchase or OnPurchaseFailed, not from this
    /// call.
    /// </summary>
    void BuyProductID(string productId)
    {
        if (IsInitialized())
        {
            Product product = m_StoreController.products.WithID(productId);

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

        // Only iPhone and macOS players ask the Apple extension to restore; every other platform
        // just logs.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("RestorePurchases started ...");

            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();

            // The callback reports only whether restoring started; restored items, if any, arrive
            // through ProcessPurchase.
            apple.RestoreTransactions((result) => {
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    /// <summary>
    /// Both references are stored together, which is the condition IsInitialized checks.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");

        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // The store keeps the first IAPManager as its listener, so the loaded scene's own are used.
        scoreManager = FindObjectOfType<ScoreManager>();
        adsController = FindObjectOfType<AdsController>();
        if (String.Equals(args.purchasedProduct.definition.id, gems_20, StringComparison.Ordinal))
        {
            // Each branch credits a fixed amount and refreshes the gem display, e.g. ID "offer_2"
            // adds 40.
            scoreManager.gems += 20;
            // Any gem purchase also turns ads off.
            adsController.DisableAdsMethod();
            scoreManager.UpdateMoneyAndGemsAmount();
            Debug.Log("You just get 20 gems");
        }
        else if (String.Equals(args.purchasedProduct.definition.id, gems_40, StringComparison.Ordinal))
        {
            scoreManager.gems += 40;
            adsController.DisableAdsMethod();
            scoreManager.UpdateMoneyAndGemsAmount();
            Debug.Log("You just get 40 gems");
        }
        else if (String.Equals(args.purchasedProduct.definition.id, gems_60, StringComparison.Ordinal))
        {
            scoreManager.gems += 60;
            adsController.DisableAdsMethod();
            scoreManager.UpdateMoneyAndGemsAmount();
            Debug.Log("You just get 60 gems");
        }
        else
        {
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }

        // Complete is returned even for unrecognized IDs, so the store finishes those transactions
        // without crediting anything.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }
}
