/*
 * A scene-wide singleton that holds both worlds' stage data and the current world, area and stage
 * selection, and switches the game between screens. Awake registers Instance and builds the world
 * list; Start applies the sound setting and enters Home. ChangeGameState shows only the root
 * controller that matches the target state. It also toggles interstitial ads and IAP error
 * dialogs, logs the state and changes the BGM. The static accessors go through Instance, so they
 * require Awake to have run.
 */
namespace Main.Game
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Data;
    using OneLine;
    using UnityEngine;
    using Debug = UnityEngine.Debug;

    public class SceneData : MonoBehaviour
    {
        /// <summary>
        /// Stage numbers that IsHintStage treats as hint stages.
        /// </summary>
        private static readonly int[] HintStage = Constants.HintStage;

        [SerializeField]
        private GameData gameDataWorld1;

        [SerializeField]
        private GameData gameDataWorld2;

        [SerializeField]
        private HomeRootController homeRootController;

        [SerializeField]
        private RecommendRootController recommendRootController;

        [SerializeField]
        private ShopRootController shopRootController;

        [SerializeField]
        private LevelSelectRootController levelSelectRootController;

        [SerializeField]
        private StageSelectRootController stageSelectRootController;

        [SerializeField]
        private GameRootController gameRootController;

        [SerializeField]
        private GameObject shieldObject;

        [SerializeField]
        private DialogManager dialogManager;

        [SerializeField]
        private GameObject PointEffectPrefab;

        private Data.ColorData colorData;

        private int areaNumber;

        private int stageNumber;

        private GameState currentGameState;

        private ApplicationPersistanceInfo applicationPersistanceInfo;

        /// <summary>
        /// Index 0 is world 1 and index 1 is world 2, filled in Awake; WorldNumber selects the
        /// entry used by AreaInfo, StageInfo and CurrentArea.
        /// </summary>
        private readonly List<WorldInfo> worldInfoList = new List<WorldInfo>(2);

        /// <summary>
        /// Static, so the value belongs to the type rather than to any one SceneData.
        /// </summary>
        private static bool enableIncentiveReview;

        public enum GameState
        {
            None,
            Home,
            Recommend,
            LevelSelect,
            StageSelect,
            Game,
            Result,
            Shop,
        }

        public static SceneData Instance { get; private set; }

        /// <summary>
        /// Reset to 0 whenever the state changes to Home.
        /// </summary>
        public int WorldNumber { get; set; }

        public static DialogManager DialogManager
        {
            get { return Instance.dialogManager; }
        }

        public static GameRootController GameRootController
        {
            get { return Instance.gameRootController; }
        }

        public static ColorData ColorData
        {
            get { return Instance.colorData; }
        }

        /// <summary>
        /// Always world 1's data, whatever WorldNumber is; use AreaInfo or StageInfo for the
        /// selected world.
        /// </summary>
        public static WorldInfo WorldInfo
        {
            get { return Instance.gameDataWorld1.worldInfo; }
        }

        public static WorldInfo World2Info
        {
            get { return Instance.gameDataWorld2.worldInfo; }
        }

        public static AreaInfo AreaInfo
        {
            get { return Instance.worldInfo.areas[AreaNumber]; }
        }

        public static StageInfo StageInfo
        {
            // Throws when AreaNumber or StageNumber is outside the selected world's lists.
            get { return Instance.worldInfo.areas[AreaNumber].stages[StageNumber]; }
        }

        public static int AreaNumber
        {
            get { return Instance.areaNumber; }
            set { Instance.areaNumber = value; }
        }

        public static int StageNumber
        {
            get { return Instance.stageNumber; }
            set { Instance.stageNumber = value; }
        }

        public int LogLevelNumber
        {
            get
            {
                // One-based level for logging, with world 1 areas offset by 10, so area 2 of world
                // 1 logs as 13.
                var log = this.areaNumber + 1;
                if (this.WorldNumber == 1)
                {
                    log += 10;
                }

                return log;
            }
        }

        public int LogStageNumber
        {
            get { return this.stageNumber + 1; }
        }

        public static AreaInfo CurrentArea
        {
            get
            {
                return Instance.worldInfo.areas[AreaNumber];
            }
        }

        public static int TotalStageCount
        {
            get { return CurrentArea.stages.Count; }
        }

        /// <summary>
        /// Set once in Awake from the world selected at that time.
        /// </summary>
        public static StageInfo FirstStageOfMultiLine { get; private set; }

        public static StageInfo FirstStageOfOneWay { get; private set; }

        public static bool IsFirstStageOfAll
        {
            get { return StageInfo.areaNumber == 0 && StageInfo.stageNumber == 0; }
        }

        public static bool IsFirstStageOfMultiLine
        {
            // Reference comparison, so it matches only the exact StageInfo object found in Awake.
            get { return StageInfo == FirstStageOfMultiLine; }
        }

        public static bool IsFirstStageOfOneWay
        {
            get { return StageInfo == FirstStageOfOneWay; }
        }

        public static bool EnableIncentiveReview
        {
            get { return enableIncentiveReview; }
            set { enableIncentiveReview = value; }
        }

        private WorldInfo worldInfo
        {
            get { return this.worldInfoList[this.WorldNumber]; }
        }

        /// <summary>
        /// Calls compile only in development builds. Passing through Result makes the return to
        /// Game run NextGame, and the index wraps from the last stage to 0.
        /// </summary>
        [System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
        public static void NextStage()
        {
            ChangeGameState(GameState.Result);
            StageNumber = (StageNumber + 1) % TotalStageCount;
            ChangeGameState(GameState.Game);
        }

        [System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
        public static void PrevStage()
        {
            ChangeGameState(GameState.Result);
            // Wraps backwards, so stage 0 of an area with 20 stages goes to 19.
            StageNumber = StageNumber - 1 < 0 ? TotalStageCount - 1 : StageNumber - 1;
            ChangeGameState(GameState.Game);
        }

        private void Awake()
        {
            // Must be first so the static accessors used below and by other scripts can reach this
            // object.
            Instance = this;
            this.colorData = new ColorData();
            this.worldInfoList.Add(this.gameDataWorld1.worldInfo);
            this.worldInfoList.Add(this.gameDataWorld2.worldInfo);
            var canvas = this.GetComponent<Canvas>();
            canvas.worldCamera = Camera.main;
            // WorldNumber is still 0 here, so both first-stage lookups search world 1.
            FirstStageOfOneWay = this.worldInfo.FirstStageOfOneWay();
            FirstStageOfMultiLine = this.worldInfo.FirstStageOfMultiLine();
        }

        private void Start()
        {
            this.applicationPersistanceInfo = ApplicationPersistanceInfo.Instance;
            if (this.applicationPersistanceInfo.SoundEnable)
            {
                SoundManager.Instance.SetVolume(1.0f);
            }
            else
            {
                SoundManager.Instance.SetVolume(0.0f);
            }

            // Initialized before the first state change, since that change calls Show on this
            // controller.
            this.levelSelectRootController.Initialize();
            ChangeGameState(GameState.Home);
        }

        public static void ChangeGameState(GameState gameState)
        {
            Instance.ChangeGameStateInternal(gameState);
        }

        private void ChangeGameStateInternal(GameState nextState)
        {
            // Repeated requests for the current state do nothing, so they neither re-show screens
            // nor start a new game.
            if (this.currentGameState == nextState)
            {
                return;
            }

            // Interstitial ads are off during Game, Shop and Result and on in every other state.
            if (nextState == GameState.Game || nextState == GameState.Shop || nextState == GameState.Result)
            {
                AdSwitcher.EnableInterstitial = false;
            }
            else
            {
                AdSwitcher.EnableInterstitial = true;
            }

            // IAP error dialogs are enabled only in Shop, LevelSelect and Result.
            if (nextState == GameState.Shop || nextState == GameState.LevelSelect || nextState == GameState.Result)
            {
                IAPInitializer.EnableErrorDialog = true;
            }
            else
            {
                IAPInitializer.EnableErrorDialog = false;
            }

            if (nextState == GameState.Home)
            {
                WorldNumber = 0;
            }

            GAWrapper.LogState(nextState);

            // Each root controller is shown only when its state is the target, so at most one of
            // these five stays visible.
            this.homeRootController.Show(nextState == GameState.Home);
            this.recommendRootController.Show(nextState == GameState.Recommend);
            this.levelSelectRootController.Show(nextState == GameState.LevelSelect);
            this.stageSelectRootController.Show(nextState == GameState.StageSelect);
            this.shopRootController.Show(nextState == GameState.Shop);
            // Records the state being left on every transition, before currentGameState is updated
            // at the end.
            this.shopRootController.PrevState = this.currentGameState;

            if (nextState == GameState.Game || nextState == GameState.Result)
            {
                this.gameRootController.Show();
                if (nextState == GameState.Game)
                {
                    // Coming back from Shop only removes the shield and keeps the running game;
                    // entering Game from any other state starts the next game.
                    if (this.currentGameState == GameState.Shop)
                    {
                        HideShield();
                    }
                    else
                    {
                        this.gameRootController.NextGame();
                    }
                }
            }
            else
            {
                this.gameRootController.Hide();
            }

            if (nextState == GameState.Home)
            {
                WorldNumber = 0;
            }

            // Runs after WorldNumber is reset, so Home plays the main BGM for world 0.
            this.ChangeBGM(nextState);

            // Updated last, because the checks above compare against the previous state.
            this.currentGameState = nextState;
        }

        private void ChangeBGM(GameState nextState)
        {
            // Game plays the game BGM for the current world, Result stops music, and every other
            // state plays the main BGM for the current world.
            var soundManager = SoundManager.Instance;
            if (nextState == GameState.Game)
            {
                soundManager.PlayBGM(SoundManager.BGMType.Game, this.WorldNumber);
            }
            else if (nextState == GameState.Result)
            {
                soundManager.StopBGM();
            }
            else
            {
                soundManager.PlayBGM(SoundManager.BGMType.Main, this.WorldNumber);
            }
        }

        public static void ShowShield()
        {
            Instance.shieldObject.SetActive(true);
        }

        public static void HideShield()
        {
            Instance.shieldObject.SetActive(false);
        }

        public static GameObject PointEffect()
        {
            // Creates a new instance on each call; the caller is responsible for it.
            return Instantiate(Instance.PointEffectPrefab);
        }

        public static bool IsHintStage(int stageNum)
        {
            return HintStage.Contains(stageNum);
        }

        public static bool IsGameState(GameState state)
        {
            return Instance.currentGameState == state;
        }
    }
}
