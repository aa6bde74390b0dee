/*
 * Pause dialog for a running stage. Awake labels its three buttons from the text table. Resume
 * only closes the dialog. Stage select and home each change the game state, log stage-exit
 * analytics that include CurrentPastTime, and then close the dialog.
 */
using Main.Game;
using UnityEngine;
using UnityEngine.UI;

namespace Main.Game
{
    public class PauseDialogController : MonoBehaviour
    {
        [SerializeField] private Text homeButtonText;
        [SerializeField] private Text stageSelectButtonText;
        [SerializeField] private Text resumeButtonText;
        [SerializeField] private Image adImage;

        /// <summary>
        /// Elapsed time sent with the exit_time event; it must be set before stage select or home
        /// is clicked for the logged value to mean anything.
        /// </summary>
        public long CurrentPastTime
        {
            get; set;
        }
        
        private void Awake()
        {
            homeButtonText.text = TextData.Text(302);
            stageSelectButtonText.text = TextData.Text(301);
            resumeButtonText.text = TextData.Text(300);
        }

        public void OnResumeButtonClick()
        {
            Destroy(gameObject);
        }

        public void OnStageSelectButtonClick()
        {
            SceneData.ChangeGameState(SceneData.GameState.StageSelect);
            LogExitStage();
            Destroy(gameObject);
        }

        public void OnHomeButtonClick()
        {
            LogExitStage();
            SceneData.ChangeGameState(SceneData.GameState.Home);
            Destroy(gameObject);

        }

        /// <summary>
        /// World, area and stage are logged as 1-based numbers, so area 0 and stage 4 are logged as
        /// 1 and 5. The home path logs before the state change, while stage select logs after it.
        /// </summary>
        private void LogExitStage() {
            GAWrapper.LogStageEvent(GAWrapper.StageClearEventAction.exit_stage, SceneData.Instance.WorldNumber + 1, SceneData.AreaNumber + 1, SceneData.StageNumber + 1);
            GAWrapper.LogStageEvent(GAWrapper.StageClearEventAction.exit_time, SceneData.Instance.WorldNumber + 1, SceneData.AreaNumber + 1, SceneData.StageNumber + 1, CurrentPastTime);
            GAWrapper.LogStageExit(SceneData.Instance.WorldNumber + 1, SceneData.AreaNumber + 1, SceneData.StageNumber + 1);
        }
    }
}
