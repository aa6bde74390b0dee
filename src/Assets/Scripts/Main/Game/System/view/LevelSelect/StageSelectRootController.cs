// The stage-select screen: one button per stage of the chosen level (SceneData.CurrentArea), with its clear mark.
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Main.Game {
    public class StageSelectRootController : MonoBehaviour {
        [SerializeField]
        private Text titleText;
        /// <summary> a GameObject holding a Button and a Text (its label) </summary>
        [SerializeField]
        private GameObject stageButtonPrefab;
        [SerializeField]
        private Transform content;

        private static readonly string StageLabelFormat = "{0}";
        private static readonly string ClearedStageLabelFormat = "{0} ★";
        private static readonly string StageButtonNameFormat = "Stage{0}";

        /// <summary>
        /// Show(false) only hides the screen. Show(true) rebuilds it each time: the title, then one
        /// button per stage of SceneData.CurrentArea, each marked from StageClearPersistanceInfo.
        /// This way the clear marks are current whenever the screen is opened.
        /// </summary>
        public void Show(bool enable) {
            gameObject.SetActive(enable);
            if(!enable) {
                return;
            }

            var worldNumber = SceneData.Instance.WorldNumber;
            var areaNumber = SceneData.AreaNumber;
            titleText.text = StageHelper.LevelName(worldNumber, areaNumber);

            // Removes the previous buttons, so reopening the screen does not add a second set.
            content.DestroyChildren();
            var spi = StageClearPersistanceInfo.Instance;
            var stageCount = SceneData.CurrentArea.stages.Count;
            for(var i = 0; i < stageCount; i++) {
                AddStageButton(i, spi.IsClearStage(worldNumber, areaNumber, i));
            }
        }

        public void OnBackClick() {
            SceneData.ChangeGameState(SceneData.GameState.LevelSelect);
        }

        private void AddStageButton(int stageNumber, bool cleared) {
            // Stage 0 becomes a button named "Stage1" labelled "1", or "1 ★" once cleared.
            var displayNumber = stageNumber + 1;
            var buttonObject = Instantiate(stageButtonPrefab);
            buttonObject.name = string.Format(StageButtonNameFormat, displayNumber);
            buttonObject.transform.SetParent(content, false);
            // Both the Text and the Button are read from the prefab's root object, not from its
            // children.
            buttonObject.GetComponent<Text>().text = string.Format(cleared ? ClearedStageLabelFormat : StageLabelFormat, displayNumber);
            buttonObject.GetComponent<Button>().OnClickAsObservable().Subscribe(_ => OnStageClick(stageNumber));
        }

        private void OnStageClick(int stageNumber) {
            // The chosen stage is stored before the state changes to Game.
            SceneData.StageNumber = stageNumber;
            SceneData.ChangeGameState(SceneData.GameState.Game);
        }
    }
}
