/*
 * Sets up Unity IAP from an item list and acts as its store listener. InitializePurchasing
 * registers each item's product with its App Store and Google Play IDs. OnInitialized stores the
 * controller, fills local prices and restore flags, and raises OnIAPInitialized. ProcessPurchase
 * validates each receipt, asks the OnIAPIncreaseItem subscriber to grant the item, and reports the
 * result through OnIAPPurchased.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

public class IAPManager : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Google Play public key text passed to the purchasing configuration.
    /// </summary>
    [SerializeField] private TextAsset publicKey;
    [SerializeField] private IAPItemMaster itemMaster;

    private IStoreController storeController;
    private IExtensionProvider extensionProvider;


    public event Action<string, bool> OnIAPPurchased;
    public event Func<string, bool> OnIAPIncreaseItem;
    public event Action<bool> OnIAPInitialized;
    public IAPItemMaster IAPItemMaster { get { return itemMaster; } }

    /// <summary>
    /// IAPが初期化されたか
    /// </summary>
    public bool IsInitialized { get { return storeController != null && extensionProvider != null; } }

    /// <summary>
    /// インスタンス
    /// </summary>
    public static IAPManager Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
        // Kept across scene loads, so the store listener and its controller outlive the scene that
        // created them.
        DontDestroyOnLoad(this.gameObject);
    }

    /// <summary>
    /// Returns silently when already initialized or offline; neither case raises OnIAPInitialized.
    /// </summary>
    public void InitializePurchasing()
    {
        if (IsInitialized)
        {
            return;
        }
        
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return;
        }
        
        // 初期化
        var module = StandardPurchasingModule.Instance();
        var builder = ConfigurationBuilder.Instance(module);

        builder.Configure<IGooglePlayConfiguration>()
            .SetPublicKey(publicKey.text);

        foreach (var item in itemMaster)
        {
            // The Unity IAP ID maps to the store-specific IDs under the AppleAppStore and
            // GooglePlay store names.
            builder.AddProduct(item.IdUnityIAP, item.ProductType, new IDs
            {
                {item.IdIOS, "AppleAppStore"},
                {item.IdAndroid, "GooglePlay"}
            });
        }

        UnityPurchasing.Initialize(this, builder);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        storeController = controller;
        extensionProvider = extensions;
        // MetaData reads storeController, so prices can only be filled after it has been assigned
        // above.
        foreach (var item in itemMaster)
        {
            var data = MetaData(item.IdUnityIAP);
            item.LocalPrice = data.localizedPriceString;
        }

        // 復元可能のbool値をセットする
        var hasRecieptProducts = controller.products.all.Where(p => p.hasReceipt);
        foreach (var product in hasRecieptProducts)
        {
            var element = itemMaster.FirstOrDefault(item => item.IdUnityIAP == product.definition.id);
            if (element == null)
            {
                continue;
            }
            element.HasRestoreReciept = true;
        }

        if (OnIAPInitialized != null)
        {
            OnIAPInitialized(true);
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        if (OnIAPInitialized != null)
        {
            OnIAPInitialized(false);
        }
    }

    /// <summary>
    /// 課金処理
    /// </summary>
    /// <param name="e"></param>
    /// <returns></returns>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        var purchaseId = e.purchasedProduct.definition.id;

        // A receipt that fails validation is reported as failed but still returned as Complete, so
        // Unity IAP treats the transaction as finished.
        if (!Validate(e.purchasedProduct.receipt))
        {
            // 不正な課金
            if (OnIAPPurchased != null)
            {
                OnIAPPurchased(purchaseId, false);
            }
            return PurchaseProcessingResult.Complete;
        }

            
        // The Func event returns its last subscriber's result; IAPInitializer clears the events
        // before subscribing, leaving one. With no subscriber, the purchase counts as failed.
        if (OnIAPIncreaseItem != null && OnIAPIncreaseItem(purchaseId))
        {
            if (e.purchasedProduct.definition.type == ProductType.Consumable)
            {
                storeController.ConfirmPendingPurchase(e.purchasedProduct);
            }
            if (OnIAPPurchased != null)
            {
                OnIAPPurchased(purchaseId, true);
            }

            GAWrapper.LogShopEvent(purchaseId, GAWrapper.ShopLabel.success);
        }
        else
        {
            if (OnIAPPurchased != null)
            {
                OnIAPPurchased(purchaseId, false);
            }
            GAWrapper.LogShopEvent(purchaseId, GAWrapper.ShopLabel.failure);
        }

        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        if (OnIAPPurchased != null)
        {
            OnIAPPurchased(i.definition.id, false);
        }
    }

    public void Purchase(string productId)
    {
        // storeController is null until OnInitialized has run, so check IsInitialized before
        // calling.
        storeController.InitiatePurchase(productId);
        GAWrapper.LogShopEvent(productId, GAWrapper.ShopLabel.tap);
    }

    public void Restore(Action<bool> result)
    {
    }

    public ProductMetadata MetaData(string productId)
    {
        // Returns null before initialization.
        if (storeController == null) return null;
        return storeController.products.WithID(productId).metadata;
    }

    /// <summary>
    /// 不正な課金かどうかを判定する
    /// </summary>
    /// <param name="receipt">レシート</param>
    /// <returns>正常な課金かどうか</returns>
    private bool Validate(string receipt)
    {
        // Validate throws IAPSecurityException for a receipt that fails the check. Only that
        // exception is caught and turned into false; any other exception propagates.
        var validator = new CrossPlatformValidator(
            GooglePlayTangle.Data(),
            AppleTangle.Data(),
            Application.bundleIdentifier);

        IAPSecurityException exception = null;

        try
        {
            validator.Validate(receipt);
        }
        catch (IAPSecurityException e)
        {
            exception = e;
        }

        return exception == null;
    }

    public void ClearAllEvents()
    {
        // Assigning null removes every subscriber of each event at once.
        OnIAPIncreaseItem = null;
        OnIAPPurchased = null;
        OnIAPInitialized = null;
    }
}
