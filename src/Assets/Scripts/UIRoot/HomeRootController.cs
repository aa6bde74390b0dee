/*
 * Runs the home screen. It shows the haptic or the default footer depending on device support and
 * keeps the sound and feedback toggle images matched to the persisted settings. It sends button
 * taps to scene state changes, leaderboards, achievements, sharing and interstitial ads. Hint
 * rewards from the recommend and shop flows are pushed onto a stack of pending actions. Show(true)
 * runs and empties that stack when the screen becomes visible again, and then shows the top
 * interstitial.
 */
using System;
using System.Collections.Generic;
using RecommendApp;
using UnityEngine;
using UnityEngine.UI;

namespace Main.Game
{
    public class HomeRootController : MonoBehaviour
    {
        [SerializeField] private Image[] soundOnImages;
        [SerializeField] private Image[] soundOffImages;
        [SerializeField] private Image feedbackOnImage;
        [SerializeField] private Image feedbackOffImage;
        [SerializeField] private RecommendAppsButtonController recommendAppsButton;
        [SerializeField] private ShopButtonController shopButtonController;
        [SerializeField] private GameObject defaultFooter;
        [SerializeField] private GameObject hapticFeedbackFooter;
        private ApplicationPersistanceInfo applicationPersistanceInfo;

        /// <summary>
        /// Actions held until the next Show(true); because this is a stack, the action queued last
        /// runs first.
        /// </summary>
        private Stack<Action> pendingActionStack = new Stack<Action>();

        public Stack<Action> PendingActionStack
        {
            get { return pendingActionStack; }
            set { pendingActionStack = value; }
        }

        private void Awake()
        {
            // Exactly one footer is active: the haptic one when the plugin reports support, the
            // default one otherwise.
            var isHapticFeedbackSupported = Haptic.HapticPlugin.IsSupported();
            defaultFooter.SetActive(!isHapticFeedbackSupported);
            hapticFeedbackFooter.SetActive(isHapticFeedbackSupported);
        }

        private void Start()
        {
            // The settings must be cached here before the update methods and the toggle handlers
            // read them.
            applicationPersistanceInfo = ApplicationPersistanceInfo.Instance;
            recommendAppsButton.OnClickEvent += OnRecommendAppsButtonClickEvent;
            shopButtonController.OnHintCountAdd += OnHintCountAdd;
            UpdateInfoManager.Execute();
            UpdateSoundButtons();
            UpdateFeedBackButton();
            // Volume is all or nothing: 1 when sound is enabled, 0 when it is not.
            SoundManager.Instance.SetVolume(applicationPersistanceInfo.SoundEnable ? 1f : 0f);
        }

        private void OnRecommendAppsButtonClickEvent(bool enableHintBonus)
        {
            // The hint dialog is queued only when the recommend button grants a bonus; the move to
            // Recommend happens either way.
            if (enableHintBonus)
            {
                EnqueueResumeAction(() =>
                {
                    SceneData.DialogManager.ShowInfoDialogHintAdded();
                    SoundManager.Instance.PlaySE(SoundManager.SEType.Hint);
                });
            }

            SceneData.ChangeGameState(SceneData.GameState.Recommend);
        }

        private void OnHintCountAdd()
        {
            // Queued instead of shown now, so the dialog and sound play on the next Show(true).
            EnqueueResumeAction(() =>
            {
                SceneData.DialogManager.ShowInfoDialogHintAdded();
                SoundManager.Instance.PlaySE(SoundManager.SEType.Hint);
            });
        }

        public void Show(bool enable)
        {
            gameObject.SetActive(enable);
            // Hiding returns here and leaves any queued actions for the next time the screen is
            // shown.
            if (!enable) return;

            // Runs in last-in, first-out order. If a recommend bonus was queued before a shop
            // hint, the shop hint runs first.
            while (PendingActionStack.Count > 0)
            {
                var action = PendingActionStack.Pop();
                action();
            }

            PendingActionStack.Clear();

            AdSwitcher.ShowInterstitialTop();
        }

        public void EnqueueResumeAction(Action action)
        {
            pendingActionStack.Push(action);
        }

        public void OnStartClick()
        {
            // While the flag is unset, a tap only sets it and skips the interstitial. Once it is
            // set, each tap shows the top interstitial before going to level select.
            if (PlayerPrefHelper.GetBool(AdManager.SecondOrAfterTimeBoot))
            {
                AdSwitcher.ShowInterstitialTop();
                SceneData.ChangeGameState(SceneData.GameState.LevelSelect);
            }
            else
            {
                PlayerPrefHelper.SetBool(AdManager.SecondOrAfterTimeBoot, true);
                SceneData.ChangeGameState(SceneData.GameState.LevelSelect);
            }

            // Resume interstitials are switched on after every start tap, whichever branch ran.
            AdSwitcher.EnableResumeInterstitial = true;
        }

        public void OnSoundButtonClick()
        {
            // The new value is saved first; then the images and the volume are updated from it.
            applicationPersistanceInfo.SoundEnable = !applicationPersistanceInfo.SoundEnable;
            applicationPersistanceInfo.Save();
            UpdateSoundButtons();

            var soundManager = SoundManager.Instance;

            if (applicationPersistanceInfo.SoundEnable)
            {
                soundManager.SetVolume(1f);
                // The select sound plays only when sound is turned on, after the volume has been
                // raised to 1.
                soundManager.PlaySE(SoundManager.SEType.Select);
            }
            else
            {
                soundManager.SetVolume(0f);
            }
        }

        private void UpdateSoundButtons()
        {
            var isOn = applicationPersistanceInfo.SoundEnable;

            foreach (var onImage in soundOnImages)
            {
                onImage.SetActive(isOn);
            }

            foreach (var offImage in soundOffImages)
            {
                offImage.SetActive(!isOn);
            }
        }

        public void OnRankingButtonClick()
        {
            // Auth is called with a null callback, and the leaderboard UI is requested in the next
            // statement rather than from a callback.
            GameServiceHelper.Create().Auth(null);
            GameServiceHelper.Create().ShowLeaderboardUI();
        }

        public void OnAchivementButtonClick()
        {
            // Same order as the ranking button, but it opens the achievements UI.
            GameServiceHelper.Create().Auth(null);
            GameServiceHelper.Create().ShowAchievementsUI();
        }

        public void OnShopButtonClick()
        {
            SceneData.ChangeGameState(SceneData.GameState.Shop);
        }

        public void OnShareButtonClick()
        {
            SocialConnector.SocialConnector.Share(TextData.Text(1));
        }

        public void OnFeedBackClick()
        {
            // Flips and saves the feedback setting, then redraws the toggle from the saved value.
            applicationPersistanceInfo.FeedbackEnable = !applicationPersistanceInfo.FeedbackEnable;
            applicationPersistanceInfo.Save();
            UpdateFeedBackButton();
        }

        private void UpdateFeedBackButton()
        {
            // The on and off images are always opposite, like the sound toggle images.
            feedbackOffImage.SetActive(!applicationPersistanceInfo.FeedbackEnable);
            feedbackOnImage.SetActive(applicationPersistanceInfo.FeedbackEnable);
        }
    }
}
