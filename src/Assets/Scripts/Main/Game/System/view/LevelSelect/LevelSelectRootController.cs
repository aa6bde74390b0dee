/*
 * Drives the two-world level select screen. Initialize builds the button grid in a two-column
 * MultiColumnScrollView, wires the next and prev buttons to its pages, and subscribes to
 * persistent-data events that refresh the buttons. Show toggles the screen and offers the
 * new-world dialog until it has been confirmed. When the snap scroll settles on a page,
 * OnPageChange keeps the Pager dots, header text, clear counter, arrow buttons and background
 * music in step with that page. Initialize must run before Show so that the stage totals used by
 * the header are filled.
 */
using DG.Tweening;
using Main.Data;
using System;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Main.Game {
    public class LevelSelectRootController : MonoBehaviour {
        [SerializeField]
        private Text titleText;
        [SerializeField]
        private Text clearCountText;
        [SerializeField]
        private Image allClearTrophyImage;
        [SerializeField]
        private MultiColumnScrollView multiColumnScrollView;
        [SerializeField]
        private Pager pager;
        [SerializeField]
        private Button nextButton;
        [SerializeField]
        private Button prevButton;

        private static readonly string World1Name = "BASIC";
        private static readonly string World2Name = "LUMINOUS";
        private static readonly string StageCountFormat = "{0}/{1}";
        /// <summary>
        /// Guards Initialize so that repeat calls add no second set of cells and no duplicate click
        /// or event subscriptions.
        /// </summary>
        private bool initialized;
        /// <summary>
        /// Total stage counts across all areas of each world. They are computed once in Initialize
        /// and used as the denominator of the header counter.
        /// </summary>
        private int world1StageCounts;
        private int world2StageCounts;
        /// <summary>
        /// PlayerPrefs flag. A missing key reads as -1, meaning the new-world dialog has not been
        /// confirmed yet.
        /// </summary>
        private static readonly string KeyShowNewWorldDialog = "KeyShowNewWorldDialog";
        private static readonly Vector3 PunchScale = new Vector3(1.05f, 1.05f);

        public void Initialize() {
            if(initialized) {
                return;
            }

            var world = SceneData.WorldInfo;
            world1StageCounts = world.areas.SelectMany(area => area.stages).Count();
            world2StageCounts = SceneData.World2Info.areas.SelectMany(area => area.stages).Count();
            UpdateHeader(0);// ワールド情報更新

            nextButton.OnClickAsObservable().Subscribe(_ => {
                multiColumnScrollView.SetPage(1);
            });

            prevButton.OnClickAsObservable().Subscribe(_ => {
                multiColumnScrollView.SetPage(0);
            });
            UpdateNextPrevButton(0);

            pager.SetPage(0);

            // World 1 gets one button per area, while world 2 below gets one per level. Each
            // button is tagged with its column and index.
            for(var i = 0; i < world.areas.Count; i++) {
                var button = multiColumnScrollView.AddElement(0);
                button.Set(0, i);
            }

            for(var i = 0; i < LuminousWorldConstant.CountOfLevels; i++) {
                var button = multiColumnScrollView.AddElement(1);
                button.Set(1, i);
            }
            // A single trailing cell closes column 1 after the world 2 buttons.
            multiColumnScrollView.AddEndElement(1);

            // Page changes are reported only after the snap animation lands, not on each drag
            // frame.
            multiColumnScrollView.OnPageIndexChangeObservable().Subscribe(OnPageChange);

            var itemPersistentInfo = ItemPersistanceInfo.Instance;
           
            itemPersistentInfo.OnLevelUnlockItemChange += OnLevelStateChange;

            var appPersistentInfo = ApplicationPersistanceInfo.Instance;
            appPersistentInfo.OnStoreReviewDoneChange += OnLevelStateChange;

            initialized = true;
        }

        public void Show(bool enable) {
            gameObject.SetActive(enable);
            if(!enable) {
                return;
            }

            // The flag is written only inside the dialog callback, so the dialog reappears on
            // every Show until it is closed through that callback.
            if(PlayerPrefs.GetInt(KeyShowNewWorldDialog, -1) == -1) {
                SceneData.DialogManager.ShowAddNewWorldDialog(() => {
                    PlayerPrefs.SetInt(KeyShowNewWorldDialog, 1);
                    multiColumnScrollView.SetPage(1);
                });
            }
            // The world number comes from the Pager, then is forced to 1 below if the scroll view
            // already rests on page 1.
            var worldNumber = pager.PageIndex;

            SceneData.Instance.WorldNumber = worldNumber;
            UpdateHeader(worldNumber);

            // Refreshes the buttons so that unlocks made while the screen was hidden show up.
            OnLevelStateChange();

            if(multiColumnScrollView.GetPage() == 1) {
                SceneData.Instance.WorldNumber = 1;
            }
        }

        public void OnCloseButtonClick() {
            SceneData.ChangeGameState(SceneData.GameState.Home);
        }

        private void OnPageChange(int page) {
            pager.SetPage(page, true);
            UpdateHeader(page);
            UpdateNextPrevButton(page);

            // The page index doubles as the BGM variant, so pages 0 and 1 each play their own
            // track.
            SoundManager.Instance.PlayBGM(SoundManager.BGMType.Main, page);
        }

        private void UpdateHeader(int page) {
            var spi = StageClearPersistanceInfo.Instance;
            // Example: 3 of 20 stages cleared in world 1 shows "3/20" and hides the trophy, which
            // appears only when the two counts match. Pages other than 0 and 1 keep the old title
            // and compare against a total of 0.
            var clearCount = spi.ClearCountOfWorld(page);

            var stageCount = 0;
            switch(page) {
                case 0:
                    titleText.text = World1Name;
                    stageCount = world1StageCounts;
                    break;
                case 1:
                    titleText.text = World2Name;
                    stageCount = world2StageCounts;
                    break;
                default:
                    break;
            }

            clearCountText.text = string.Format(StageCountFormat, clearCount, stageCount);
            allClearTrophyImage.SetActive(clearCount == stageCount);
        }

        /// <summary>
        /// Only one arrow is visible at a time because there are two pages. This also rewrites the
        /// title, as UpdateHeader does. Other page values change nothing.
        /// </summary>
        private void UpdateNextPrevButton(int page) {
            switch(page) {
                case 0:
                    nextButton.SetActive(true);
                    prevButton.SetActive(false);
                    titleText.text = World1Name;
                    break;
                case 1:
                    nextButton.SetActive(false);
                    prevButton.SetActive(true);
                    titleText.text = World2Name;
                    break;
            }
        }

        private void OnLevelStateChange() {
            multiColumnScrollView.UpdateButtons();
        }
    }
}
