/*
 * Connects IAPManager to the game. It subscribes handlers to the manager's events, starts store
 * initialization, and turns each validated purchase into saved items according to the product's
 * category. Error dialogs for no network or a failed initialization appear only when Initialize
 * was called with withErrorDialog true; the call from Start passes false.
 */
using System;
using System.Linq;
using Main.Game;
using UnityEngine;

/// <summary>
/// IAPの初回登録をする。シーンに一つ配置する
/// </summary>
public class IAPInitializer : MonoBehaviour
{
    private IAPItemMaster itemMaster;
    private IAPManager manager;

    /// <summary>
    /// Static so that the initialization callback reads the flag from the latest Initialize call.
    /// </summary>
    public static bool EnableErrorDialog;

    public static IAPInitializer Instance { get; private set; }

    void Awake()
    {
        Instance = this;
    }

    // Use this for initialization
    void Start()
    {
        // Read in Start, by which point Awake has run for the objects loaded with the scene,
        // including IAPManager's, which sets Instance.
        manager = IAPManager.Instance;
        itemMaster = manager.IAPItemMaster;

        Initialize();
    }

    /// <summary>
    /// 初期化する
    /// </summary>
    /// <param name="withErrorDialog">通信失敗ダイアログを表示するか</param>
    public void Initialize(bool withErrorDialog = false)
    {
        // The flag is updated even when the store is already initialized and nothing else happens.
        EnableErrorDialog = withErrorDialog;

        if (manager.IsInitialized)
        {
            return;
        }
        // Clearing first keeps repeated Initialize calls from stacking duplicate handlers; it also
        // drops any handler added elsewhere.
        manager.ClearAllEvents();
        manager.OnIAPPurchased += OnIAPPurchased;
        manager.OnIAPIncreaseItem += OnIapIncreaseItem;
        manager.OnIAPInitialized += OnIapInitialized;
        
        // When offline, the handlers stay subscribed but the store isn't started; a later
        // Initialize call can retry.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            // 通信エラーがでている（通信失敗ダイアログを表示する？）
            if (EnableErrorDialog)
            {
                SceneData.DialogManager.ShowNetworkErrorDialog();
            }
            return;
        }
        manager.InitializePurchasing();
    }

    void OnIapInitialized(bool success)
    {
        // After a success the handler unsubscribes, so later initialization results don't reach
        // it.
        if (success == true)
        {
            // 二度目の呼び出し抑止
            manager.OnIAPInitialized -= this.OnIapInitialized;
            return;
        }

        if (EnableErrorDialog)
        {
            SceneData.DialogManager.ShowIAPErrorDialog();
        }
    }

    private static void OnIAPPurchased(string id, bool success)
    {
    }

    /// <summary>
    /// 課金アイテムを付与する
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    bool OnIapIncreaseItem(string id)
    {
        // Returns true only when the item was granted. First throws when no product matches id,
        // and an unknown category throws too. Both are caught and give false, which makes
        // IAPManager.ProcessPurchase report failure and skip confirming the purchase.
        Exception exception = null;
        try
        {
            var itemElementToBuy = itemMaster.First(itemElement => id == itemElement.IdUnityIAP);

            switch (itemElementToBuy.Category)
            {
                case IAPItemMaster.ItemElement.ItemCategory.UnLockLevel:
                    IncreaseUnlock(itemElementToBuy);
                    break;
                case IAPItemMaster.ItemElement.ItemCategory.UnLockLuminous:
                    IncreaseLuminousUnlock(itemElementToBuy);
                    break;
                case IAPItemMaster.ItemElement.ItemCategory.RemoveADs:
                    IncreaseRemoveADs();
                    break;
                case IAPItemMaster.ItemElement.ItemCategory.Hint:
                    IncreaseHint(itemElementToBuy);
                    break;
                case IAPItemMaster.ItemElement.ItemCategory.ItemPack:
                    IncreaseCompletePack(itemElementToBuy);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        catch (Exception e)
        {
            exception = e;
        }

        return exception == null;
    }


    private static void IncreaseHint(IAPItemMaster.ItemElement itemElementToBuy)
    {
        ItemPersistanceInfo.Instance.AddHintItem(itemElementToBuy.Extra);
        ItemPersistanceInfo.Instance.Save(true);
    }

    private static void IncreaseUnlock(IAPItemMaster.ItemElement element)
    {
        // Level unlocks go to world index 0; the luminous variant below uses index 1.
        const int WorldNumber = 0;
        ItemPersistanceInfo.Instance.AddLevelUnlockItem(WorldNumber, element.Extra);
        ItemPersistanceInfo.Instance.Save(true);
    }

    private static void IncreaseLuminousUnlock(IAPItemMaster.ItemElement element)
    {
        const int WorldNumber = 1;
        ItemPersistanceInfo.Instance.AddLevelUnlockItem(WorldNumber, element.Extra);
        ItemPersistanceInfo.Instance.Save(true);
    }

    private static void IncreaseCompletePack(IAPItemMaster.ItemElement element)
    {
        var instance = ItemPersistanceInfo.Instance;
        instance.AddCompletePackItem();
        // IAPManager sets HasRestoreReciept for products that already had a receipt at
        // initialization, so a restored pack doesn't grant its hints again.
        if (element.HasRestoreReciept == false)
        {
            instance.AddHintItem(ItemPersistanceInfo.HintCountOfCompletePack);
        }
        instance.Save(true);
        // Besides saving the item, the banner is hidden and the ad flag is set right away.
        AdSwitcher.HideBanner();
        AdSwitcher.HasRemoveAdsItem = true;
    }

    private static void IncreaseRemoveADs()
    {
        ItemPersistanceInfo.Instance.AddRemoveAdsItem();
        ItemPersistanceInfo.Instance.Save(true);
        AdSwitcher.HideBanner();
        AdSwitcher.HasRemoveAdsItem = true;
    }
}
