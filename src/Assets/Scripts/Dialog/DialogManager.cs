/*
 * Creates the game's dialogs from assigned prefabs. Each Show method instantiates a prefab,
 * parents it under this object or under dialogRootTopMost, and fills its controller with text
 * looked up in TextData by number or by key. Plain message dialogs all go through ShowInfoDialog,
 * which takes a title, a message, a button label, a top-most flag and an optional close callback.
 * The clear, result and tutorial variants pick a prefab or a text set from an enum.
 * ShowClearDialog and CreateResultDialog return their controller so callers can hook further
 * events.
 */
using System;
using System.Diagnostics;
using Main.Game;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// 全てのダイアログのサプライヤー（もしくはマネージャー）
/// FactoryMethodパターンとかいうやつです
/// </summary>
public class DialogManager : MonoBehaviour
{
    [SerializeField] private GameObject infoDialogPrefab;
    [SerializeField] private GameObject lockedDialogPrefab;
    [SerializeField] private GameObject movieDialogPrefab;
    [SerializeField] private GameObject clearDialogPrefab;
    [SerializeField] private GameObject pauseDialogPrefab;
    [SerializeField] private GameObject resultNoAdDialogPrefab;
    [SerializeField] private GameObject resultRectangleAdDialog;
    [SerializeField] private GameObject dailyBonusDialog;
    [SerializeField] private GameObject tutorialDialog;
    [SerializeField] private GameObject tutorialOneWayDialog;
    [SerializeField] private GameObject tutotialMultiWayDialog;
    /// <summary>
    /// Parent used for dialogs shown with isTop; every other dialog goes under this object's own
    /// transform.
    /// </summary>
    [SerializeField] private Transform dialogRootTopMost;

    /// <summary>
    /// Shared path for every message dialog: the three texts and onClose go to
    /// InfoDialogController.SetValues before the dialog is parented.
    /// </summary>
    private void ShowInfoDialog(string title, string message, string okButtonText, bool isTop = false,
        Action onClose = null)
    {
        var go = Instantiate(infoDialogPrefab);
        var ctrl = go.GetComponent<InfoDialogController>();
        ctrl.SetValues(title, message, okButtonText, onClose);

        // Passing false for worldPositionStays keeps the prefab's local layout instead of holding
        // its world position under the new parent.
        go.transform.SetParent(isTop ? dialogRootTopMost : transform, false);
    }

    /// <summary>
    /// The message uses HintItemCount as it stands at the moment of the call.
    /// </summary>
    public void ShowInfoDialogHintAdded()
    {
        ShowInfoDialog(
            TextData.Text(706),
            TextData.Format(410, null, null, ItemPersistanceInfo.Instance.HintItemCount),
            TextData.Text(101),
            true
        );
    }

    /// <summary>
    /// Shows the fixed HintCountOfCompletePack, the same amount IAPInitializer grants for a
    /// complete pack without a restore receipt.
    /// </summary>
    public void ShowInfoDialogGetCompletePack()
    {
        ShowInfoDialog(
            TextData.TextByKey(TextData.info_dialog_title_thank_you),
            TextData.FormatByKey(TextData.info_dialog_message_complete_pack_get,
                ItemPersistanceInfo.HintCountOfCompletePack),
            TextData.TextByKey(TextData.button_text_ok),
            true
        );
    }

    /// <summary>
    /// When the controller reports IsIOSLevel2, a show event is logged at once, and a tap event is
    /// logged each time its review button is clicked.
    /// </summary>
    public void ShowLockedDialog(int worldNumber, int areaNumber, IAPItemMaster.ItemElement itemElement)
    {
        var go = Instantiate(lockedDialogPrefab);
        go.transform.SetParent(transform, false);

        var ctrl = go.GetComponent<LockedDialogController>();
        ctrl.Show(worldNumber, areaNumber, itemElement);
        if (ctrl.IsIOSLevel2)
        {
            ctrl.OnReviewButtonClickEvent += () => GAWrapper.LogDialogEvent(
                GAWrapper.DialogEventAction.level2_unlock,
                GAWrapper.DialogEventLabel.tap
            );
            GAWrapper.LogDialogEvent(
                GAWrapper.DialogEventAction.level2_unlock,
                GAWrapper.DialogEventLabel.show
            );
        }
    }

    /// <summary>
    /// The default review and cancel labels are set before the switch, so each case only overrides
    /// what differs; HintPointByMovieAdsLuckyChance replaces the review label. Type None keeps just
    /// those defaults. The success haptic plays for every type, and the controller is returned for
    /// the caller to subscribe to.
    /// </summary>
    public ClearDialogController ShowClearDialog(
        ClearDialogController.ClearDialogType type,
        int worldNumber, int areaNumber
    )
    {
        var go = Instantiate(clearDialogPrefab);
        go.transform.SetParent(transform, false);

        var ctrl = go.GetComponent<ClearDialogController>();
        ctrl.Show(type, worldNumber, areaNumber);

        ctrl.SetReviewButtonLabel(TextData.Text(204));
        ctrl.SetCancelButtonLabel(TextData.Text(206));

        switch (type)
        {
            case ClearDialogController.ClearDialogType.None:
                break;
            case ClearDialogController.ClearDialogType.ReviewRequestWithCompleteLevel:
                ctrl.PlayAnimationClip();
                ctrl.SetTitle(TextData.Text(401));
                ctrl.SetCompleteAnimationAndText();
                ctrl.ShowYesButtonOnly();
                break;
            case ClearDialogController.ClearDialogType.ReviewRequestWithHintPointAdd:
                ctrl.SetDialogTextCode(409, 410, 413);
                break;
            case ClearDialogController.ClearDialogType.ReviewRequestWithUnlockNextLevel:
                var congrat1 = TextData.TextByKey(TextData.clear_dialog_title_congrat);
                // The unlocked level is the next area in the same world: clearing area 4 names
                // area 5.
                var unlock1 = TextData.FormatByKey(
                    TextData.clear_dialog_header_level_unlock,
                    StageHelper.LevelName(worldNumber, areaNumber + 1)
                );
                var request1 = TextData.TextByKey(TextData.clear_dialog_body_review_request_body);
                ctrl.SetDialogText(congrat1, unlock1, request1);
                break;
            case ClearDialogController.ClearDialogType.ReviewRequestWithIncentiveChanceAtLevel2:
                ctrl.SetDialogTextCode(407, 408, 413);
                break;
            case ClearDialogController.ClearDialogType.ReviewRequest:
                ctrl.SetDialogTextCode(405, 406, 413);
                break;
            case ClearDialogController.ClearDialogType.HintPointAdd:
                ctrl.SetDialogTextCode(409, 410);
                ctrl.ShowYesButtonOnly();
                break;
            case ClearDialogController.ClearDialogType.CompleteLevel:
                ctrl.PlayAnimationClip();
                ctrl.SetTitle(TextData.Text(401));
                ctrl.SetCompleteAnimationAndText();
                ctrl.ShowYesButtonOnly();
                break;
            case ClearDialogController.ClearDialogType.UnlockNextLevel:
                var congrat2 = TextData.TextByKey(TextData.clear_dialog_title_congrat);
                var unlock2 = TextData.FormatByKey(
                    TextData.clear_dialog_header_level_unlock,
                    StageHelper.LevelName(worldNumber, areaNumber + 1)
                );
                // This type has no body text, only the title, the unlock header and a single
                // button.
                ctrl.SetDialogText(congrat2, unlock2, string.Empty);
                ctrl.ShowYesButtonOnly();
                break;
            case ClearDialogController.ClearDialogType.HintPointByMovieAdsLuckyChance:
                ctrl.SetDialogTextCode(411, 412);
                ctrl.SetReviewButtonLabel(TextData.Text(414));
                break;
        }
        HapticFeedback.Generate(Haptic.FeedBackType.NortificationSuccess);
        return ctrl;
    }


    public void ShowPauseDialog(long currentPastTime)
    {
        var go = Instantiate(pauseDialogPrefab);
        // The elapsed time is handed over right after instantiation, before the dialog is
        // parented.
        go.GetComponent<PauseDialogController>().CurrentPastTime = currentPastTime;
        go.transform.SetParent(transform, false);
    }

    /// <summary>
    /// Ad and NoAd each map to their own prefab; None or any other value returns null without
    /// logging. The GameClear screen is logged only when a dialog was created.
    /// </summary>
    public ResultDialogController CreateResultDialog(ResultDialogController.Type type)
    {
        GameObject go = null;
        switch (type)
        {
            case ResultDialogController.Type.Ad:
                go = Instantiate(resultRectangleAdDialog, transform, false);
                break;
            case ResultDialogController.Type.NoAd:
                go = Instantiate(resultNoAdDialogPrefab, transform, false);
                break;
            case ResultDialogController.Type.None:
            default:
                return null;
        }

        if (go == null)
        {
            return null;
        }

        GAWrapper.LogScreen(GAWrapper.ScreenName.GameClear);
        return go.GetComponent<ResultDialogController>();
    }

    public void ShowDailyBonusDialog()
    {
        var go = Instantiate(dailyBonusDialog);
        go.transform.SetParent(transform, false);
    }

    public void ShowTutorialDialog(TutorialType tutorialType, Action onAccept)
    {
        GameObject go;
        switch (tutorialType)
        {
            case TutorialType.Normal:
                go = Instantiate(tutorialDialog, transform, false);
                break;
            case TutorialType.OneWay:
                go = Instantiate(tutorialOneWayDialog, transform, false);
                break;
            case TutorialType.MultiLine:
                go = Instantiate(tutotialMultiWayDialog, transform, false);
                break;
            default:
                throw new ArgumentOutOfRangeException("tutorialType", tutorialType, null);
        }
        // Uses Unity's bool conversion of the object, so a failed instantiation skips the
        // controller setup.
        if (go)
        {
            var ctrl = go.GetComponent<TutorialDialogController>();
            ctrl.Show();
            // onAccept is added to the controller's OnAccept event after Show has run.
            ctrl.OnAccept += onAccept;
        }
    }


    public void ShowNetworkErrorDialog()
    {
        // Returns without showing anything when this manager is inactive or disabled.
        // IAPInitializer calls these error dialogs from network and store callbacks.
        if (!isActiveAndEnabled)
        {
            return;
        }

        ShowInfoDialog(
            TextData.Text(900),
            TextData.Text(901),
            TextData.Text(101),
            true
        );
    }

    public void ShowIAPErrorDialog()
    {
        if (!isActiveAndEnabled)
        {
            return;
        }

        ShowInfoDialog(
            TextData.Text(902),
            TextData.Text(903),
            TextData.Text(101),
            true
        );
    }

    /// <summary>
    /// Calls to this method are kept only when UNITY_IOS or UNITY_EDITOR is defined; on other
    /// builds the call sites are dropped.
    /// </summary>
    [Conditional("UNITY_IOS"), Conditional("UNITY_EDITOR")]
    public void ShowIAPRestoreSuccessDialog()
    {
        ShowInfoDialog(
            TextData.Text(904),
            TextData.Text(905),
            TextData.Text(101),
            true
        );
    }

    public void ShowApologyDialog()
    {
        ShowInfoDialog(
            TextData.Text(702),
            TextData.Text(703),
            TextData.Text(101),
            true
        );
    }

    public void ShowUpdateThanksDialog()
    {
        ShowInfoDialog(
            TextData.Text(704),
            TextData.Text(705),
            TextData.Text(101),
            true
        );
    }

    public void ShowUpdateSpecialThanksDialog()
    {
        ShowInfoDialog(
            TextData.TextByKey(TextData.info_dialog_title_thank_you),
            TextData.TextByKey(TextData.info_dialog_title_thank_you_special_message),
            TextData.Text(101),
            true
        );
    }

    public void ShowHintGetDialog(int hintCount, Action onClose = null)
    {
        // hintCount is the third format argument, so it fills {2} in the template, and the two
        // nulls make {0} and {1} empty.
        var message = string.Format(TextData.Text(410), null, null, hintCount);
        ShowInfoDialog(
            TextData.Text(409),
            message,
            TextData.Text(101),
            true,
            onClose
        );
    }

    public void ShowMovieNotFoundDialog(Action onClose = null)
    {
        // The button label uses the same text code as the clear dialog's cancel button.
        ShowInfoDialog(
            TextData.Text(700),
            TextData.Text(701),
            TextData.Text(206),
            true,
            onClose
        );
    }

    public void ShowAddNewWorldDialog(Action onClose = null)
    {
        ShowInfoDialog(
            TextData.TextByKey(TextData.new_world_add_dialog_title),
            TextData.TextByKey(TextData.new_world_add_dialog_message),
            TextData.TextByKey(TextData.dialog_button_ok), 
            true,
            onClose
        );
    }

    public void ShowABTestErrorDialog()
    {
        // These texts are looked up by key rather than by number.
        var title = TextData.TextByKey(TextData.abtest_ad_error_title);
        var message = TextData.TextByKey(TextData.abtest_ad_error_message);
        var okButton = TextData.TextByKey(TextData.dialog_button_ok);
        ShowInfoDialog(title, message, okButton, true);
    }
}
