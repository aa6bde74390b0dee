/*
 * Runs the shop screen. It builds the item list from the IAP master and listens to
 * ItemPersistanceInfo events to refresh the hint count, hide bought pack or ad-removal buttons and
 * play a point effect. Item taps go either to a store purchase or, for the free hint entry, to a
 * rewarded video. Purchases and restores first check that IAP is initialized; if it is not, they
 * show an error and start initialization again. Closing returns to PrevState when one was set, and
 * to Home otherwise.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Main.Game;
using UniRx;

public class ShopRootController : MonoBehaviour
{
    /// <summary>
    /// Can only be set from outside; GameState.None means no previous state, and closing then goes
    /// to Home.
    /// </summary>
    public SceneData.GameState PrevState { private get; set; }

    [SerializeField] private ShopScrollViewController scroll;
    [SerializeField] private Text hintCount;
    [SerializeField] private RectTransform effectLocator;
    [SerializeField] private GameObject restoreButton;
    [SerializeField] private Text restoreButtonLabel;

    private void Start()
    {
        var info = ItemPersistanceInfo.Instance;
        info.OnCompletePackItemChange += OnCompletePackItemChange;
        info.OnHintItemCountChange += OnHintItemCountChange;
        info.OnRemoveAdsItemChange += OnRemoveAdsItemChange;
        // The pack button is listed only while the complete pack is not owned. The ad-removal
        // button is listed only when neither ad removal nor the complete pack is owned.
        scroll.CreateList(IAPManager.Instance.IAPItemMaster, 3, !info.HasCompletePackItem, !(info.HasRemoveAdsItem || info.HasCompletePackItem));

        // Two filters on the same click stream: paid categories lead to a store purchase, and
        // elements with the null code lead to the free video hint.
        scroll.OnButtonClickAsObservable()
            .Where(item => item.Category == IAPItemMaster.ItemElement.ItemCategory.ItemPack ||
                           item.Category == IAPItemMaster.ItemElement.ItemCategory.RemoveADs ||
                           item.Category == IAPItemMaster.ItemElement.ItemCategory.Hint)
            .Subscribe(OnItemButtonClick);

        scroll.OnButtonClickAsObservable()
            .Where(item => item.Code == IAPItemMaster.ItemElement.NullCode)
            .Subscribe(OnFreeHintItemClick);

        restoreButton.SetActive(false);

        if (info.IsRestored)
        {
            restoreButton.SetActive(false);
        }
    }

    public void Show(bool visible)
    {
        if (visible)
        {
            UpdateHintCount();
            // Every time the shop is shown, it refreshes the count, asks IAP to initialize with
            // true and sets the restore label, all before it becomes active.
            IAPInitializer.Instance.Initialize(true);
            restoreButtonLabel.text = TextData.TextByKey(TextData.restore_button_text);
        }

		gameObject.SetActive(visible);
    }

    private void OnHintItemCountChange(bool increase)
    {
        UpdateHintCount();
        // Any count change, up or down, updates the label and plays the effect; the increase flag
        // is not checked here.
        PlayPointEffect();
    }

    private void UpdateHintCount()
    {
        hintCount.text = ItemPersistanceInfo.Instance.HintItemCount.ToString();
    }

    private void OnCompletePackItemChange()
    {
        scroll.HideCompletePackButton();
        SceneData.DialogManager.ShowInfoDialogGetCompletePack();
    }

    private void OnRemoveAdsItemChange()
    {
        scroll.HideRemoveAdsButton();
    }

    private void OnItemButtonClick(IAPItemMaster.ItemElement itemElement)
    {
        if (!IsIAPReady()) return;
        IAPManager.Instance.Purchase(itemElement.IdUnityIAP);
    }

    private void OnFreeHintItemClick(IAPItemMaster.ItemElement itemElement)
    {
        var soundManager = SoundManager.Instance;
        // Sound fades to 0 and interstitials are turned off while the video plays. The closed
        // handler turns interstitials back on in every outcome, but restores the volume only when
        // sound is enabled.
        soundManager.FadeVolume(0f, 0.4f);
        AdSwitcher.EnableInterstitial = false;

        AdSwitcher.VideoHint.SetAdClosedHandler((config, result, isSkip) =>
        {
            AdSwitcher.EnableInterstitial = true;

            if (ApplicationPersistanceInfo.Instance.SoundEnable)
            {
                soundManager.FadeVolume(1f, 1f);
            }
            
            // A failed video shows the not-found dialog and logs a failure. A skipped one logs a
            // failure with no dialog. Only a completed view adds one hint, saves, shows the new
            // total and plays the effect.
            if (!result)
            {
                SceneData.DialogManager.ShowMovieNotFoundDialog(null);
                GAWrapper.LogShopEvent(GAWrapper.FakeProductIdHint1, GAWrapper.ShopLabel.failure);
                return;
            }

            if (isSkip)
            {
                GAWrapper.LogShopEvent(GAWrapper.FakeProductIdHint1, GAWrapper.ShopLabel.failure);
                return;
            }
            
            var info = ItemPersistanceInfo.Instance;
            info.AddHintItem(1);
            info.Save();
            SceneData.DialogManager.ShowHintGetDialog(ItemPersistanceInfo.Instance.HintItemCount, null);
            PlayPointEffect();
            GAWrapper.LogShopEvent(GAWrapper.FakeProductIdHint1, GAWrapper.ShopLabel.success);
        });
        
        // The closed handler is set before Show is called, and the tap is logged after Show is
        // called.
        AdSwitcher.VideoHint.Show();
        GAWrapper.LogShopEvent(GAWrapper.FakeProductIdHint1, GAWrapper.ShopLabel.tap);
    }

    public void OnRestoreClick()
    {
        if (!IsIAPReady()) return;

        // Only a successful restore hides the button and saves IsRestored; a failure shows the IAP
        // error dialog.
        IAPManager.Instance.Restore(success =>
        {
            if (success)
            {
                restoreButton.SetActive(false);
                var info = ItemPersistanceInfo.Instance;
                info.IsRestored = true;
                info.Save();
            }
            else
            {
                SceneData.DialogManager.ShowIAPErrorDialog();
            }
        });
    }

    public void OnCloseClick()
    {
        if (PrevState != SceneData.GameState.None)
        {
            SceneData.ChangeGameState(PrevState);
        }
        else
        {
            SceneData.ChangeGameState(SceneData.GameState.Home);
        }
    }

    private static bool IsIAPReady()
    {
        if (IAPManager.Instance.IsInitialized)
        {
            return true;
        }
        else
        {
            SceneData.DialogManager.ShowIAPErrorDialog();
            // Here initialization is requested with false, while Show passes true.
            IAPInitializer.Instance.Initialize(false);
            return false;
        }
    }

    private void PlayPointEffect()
    {
        var go = SceneData.PointEffect();
        // Passing false to SetParent keeps the effect's local layout under effectLocator; the
        // effect is then tinted orange and played.
        go.transform.SetParent(effectLocator, false);
        var pointEffect = go.GetComponent<PointEffect>();
        pointEffect.Color = new Color(0.9f, 0.5f, 0.18f);
        pointEffect.Play(3f, 1.4f);
    }
}
