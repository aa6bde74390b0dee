/*
 * Runs one puzzle stage: the player drags from point to point along lines, and the stage is
 * cleared when the route holds as many points as the stage's hint list. NextGame and Reset call
 * SetUpStage, which wipes the previous stage and builds point and line controllers from
 * SceneData's stage data, then StartAnimation. Update turns pointer drags into route steps.
 * StageClear leads to the effect animation, then scoring, then the result dialog and optional
 * clear dialog, and finally to the next stage or level select. Input is blocked through
 * SceneData's shield while each phase runs. Play time leaves out application pauses, and hints
 * open three route points per use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using Main.Common;
using Main.Data;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Main.Game
{

    public class GameRootController : MonoBehaviour
    {

        [SerializeField] StageInfo currentStageInfo;
        [SerializeField] Image buttonsBGImage;
        /// <summary>
        /// Sorts the drawn lines. OrderAll is called one frame after lines are added or changed.
        /// </summary>
        [SerializeField] OrderAdjuster orderAdjuster;
        [SerializeField] Transform currentPointRoot;
        [SerializeField] GameObject currentPointPrefab;
        [SerializeField] Image drawLineImage;
        [SerializeField]
        public GameObject pointsRootObject, linesRootObject, pointPrefab, normalLinePrefab, onewayLinePrefab, twiceLinePrefab, flashPrefab;
        [SerializeField] GameHeader basicHeader;
        [SerializeField] GameHeader luminousHeader;
        /// <summary>
        /// Can be set in the inspector. No method shown here reads it.
        /// </summary>
        [SerializeField] public List<PointInfo> CurrentHint;

        /// <summary>
        /// The point the drag currently starts from. Update clears it when the pointer is released
        /// and sets it back to the route's last point while the route is non-empty.
        /// </summary>
        public PointController nowPointController;
        /// <summary>
        /// Points reached in order. The start point is added on the first step, so after n lines
        /// are drawn the list holds n + 1 points.
        /// </summary>
        public List<PointController> playerRoute = new List<PointController>();
        public List<PointController> pointControllers = new List<PointController>();
        public List<LineController> lineControllers = new List<LineController>();
        List<PointController> hintPointControllers;
        /// <summary>
        /// Maps each line type to its prefab. It is static and is filled again on every Awake from
        /// this instance's serialized prefabs.
        /// </summary>
        static Dictionary<LineInfo.Type, GameObject> linePrefabMap;

        /// <summary>
        /// While true, Update ignores input and only hides the guide line.
        /// </summary>
        bool clearFlag = false;
        CurrentPoint currentPoint;
        ClearDialogController.ClearDialogType resultDialogType = ClearDialogController.ClearDialogType.None;
        ResultDialogController resultDialogController;
        CanvasRenderer drawLineImageRenderer;

        /// <summary>
        /// Together these three fields give PastTimeSec: the stage start time, the sum of
        /// application-pause intervals, and the moment the current pause began.
        /// </summary>
        float startStageTimeSec = 0f;
        float suspendTimeSecTotal = 0f;
        float onPauseTimeSec = 0f;
        RectTransform pointRootRectTrans;
        RectTransform headerRect;
        RectTransform buttonsBGImageTransform;

        /// <summary>
        /// Number of hint uses in this stage. Each use reveals three more hint points, and it goes
        /// back to zero only in NextGameProcess, not on Reset.
        /// </summary>
        public int UseHintCount { get; private set; }

        RectTransform PointRootRectTrans
        {
            get
            {
                // Looks up and caches the points root's RectTransform on first use.
                return pointRootRectTrans ?? (pointRootRectTrans = pointsRootObject.transform as RectTransform);
            }
        }

        RectTransform HeaderRect
        {
            get
            {
                // Set to the basic header in Start and then to whichever header SetUpStage
                // activates, so IsDrawableArea tests the visible header.
                return headerRect;
            }
        }

        RectTransform ButtonsBGImageTransform
        {
            get
            {
                return buttonsBGImageTransform ?? (buttonsBGImageTransform = buttonsBGImage.GetComponent<RectTransform>());
            }
        }

        Vector3 PointRootSSMousePosition
        {
            get
            {
                Vector2 point;
                // Converts the screen-space mouse position into the points root's local space
                // through the main camera. Point and line positions use that same space.
                RectTransformUtility.ScreenPointToLocalPointInRectangle(PointRootRectTrans, Input.mousePosition, Camera.main, out point);
                return point;
            }
        }

        ResultDialogController.Type DialogTypeByRemoveAds
        {
            get
            {
                // Picks the ad-free result dialog when either the remove-ads item or the
                // complete-pack item is owned.
                return ItemPersistanceInfo.Instance.HasRemoveAdsItem || ItemPersistanceInfo.Instance.HasCompletePackItem
                ? ResultDialogController.Type.NoAd
                : ResultDialogController.Type.Ad;
            }
        }

        public bool ClearFlag
        {
            get { return clearFlag; }
            private set { clearFlag = value; }
        }

        void Awake()
        {
            // Spawns the current-point marker under its root and starts its animation.
            // SyncCurrentPointPosition later shows or hides it and moves it.
            var currentPointObject = Instantiate(currentPointPrefab, currentPointRoot, false);
            this.currentPoint = currentPointObject.GetComponent<CurrentPoint>();
            this.currentPoint.Play();

            this.drawLineImageRenderer = drawLineImage.GetComponent<CanvasRenderer>();

            linePrefabMap = new Dictionary<LineInfo.Type, GameObject>() {
                {LineInfo.Type.Normal, normalLinePrefab},
                {LineInfo.Type.OneWay, onewayLinePrefab},
                {LineInfo.Type.Twice, twiceLinePrefab},
            };
        }

        void Start()
        {
            // Both headers' pause buttons lead to the same handler. Only one header is active at a
            // time.
            basicHeader.OnPauseClickAsObservable().Subscribe(_ =>
            {
                OnPauseClick();
            });

            luminousHeader.OnPauseClickAsObservable().Subscribe(_ =>
            {
                OnPauseClick();
            });

            // Gives IsDrawableArea a header rectangle before SetUpStage has run.
            headerRect = basicHeader.Rect;
        }

        void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus)
            {
                // Records the moment of suspension. On resume, the time spent away is added to
                // suspendTimeSecTotal so PastTimeSec leaves it out.
                onPauseTimeSec = Time.realtimeSinceStartup;
            }
            else
            {
                suspendTimeSecTotal += Time.realtimeSinceStartup - onPauseTimeSec;
                onPauseTimeSec = 0f;
            }
        }

        public void Show()
        {
            this.gameObject.SetActive(true);
        }

        public void Hide()
        {
            // Hides the shield before deactivating, so input is not left blocked if the object is
            // hidden during an animation.
            SceneData.HideShield();
            this.gameObject.SetActive(false);
        }

        public void NextGame()
        {
            StartCoroutine(NextGameProcess());
        }

        /// <summary>
        /// Starts a new stage. The timer and hint count are reset, then stage building, ad loading
        /// and tracking each run on their own frame.
        /// </summary>
        IEnumerator NextGameProcess()
        {
            suspendTimeSecTotal = 0f;
            startStageTimeSec = Time.realtimeSinceStartup;
            UseHintCount = 0;

            // Waits one frame before building the stage.
            yield return null;
            SetUpStage();
            StartAnimation();

            yield return null;
            AdSwitcher.LoadRectangle();

            yield return null;
            TrackingStartGame();
        }

        /// <summary>
        /// Logs a stage start with 1-based world, area and stage numbers, plus a
        /// first-play-of-the-day event.
        /// </summary>
        static void TrackingStartGame()
        {
            /// GoogleAnalytics Play Stage
            var worldNumber = SceneData.Instance.WorldNumber + 1;
            var areaNumber = SceneData.AreaNumber + 1;
            var stageNumber = SceneData.StageNumber + 1;
            GAWrapper.LogStageEvent(GAWrapper.StageClearEventAction.play_stage, worldNumber, areaNumber, stageNumber);
            GAWrapper.LogStageStart(worldNumber, areaNumber, stageNumber);

            // Today's First
            var metrics = MetricsPersistanceInfo.Instance;
            var todayDays = metrics.GetDayCountFromFirstBoot(DateTime.UtcNow);
            // The day's start count is read before AddStageStartRecord runs, so the current start
            // is not counted. A zero here means this is the first start of the day.
            if (metrics.StageStartCountOfDay(todayDays) == 0)
            {
                GAWrapper.LogStageEvent(GAWrapper.StageClearEventAction.today_first_play_stage, worldNumber, areaNumber, stageNumber);
            }

            metrics.AddStageStartRecord(DateTime.UtcNow, worldNumber, areaNumber, stageNumber);
            metrics.Save();
        }

        /// <summary>
        /// Restarts the same stage without resetting the timer or UseHintCount. After the intro
        /// animation, ShowCurrentHintPoints puts back the hint numbers already revealed.
        /// </summary>
        public void Reset()
        {
            SetUpStage();
            StartAnimation(ShowCurrentHintPoints);
            HapticFeedback.Generate(Haptic.FeedBackType.NortificationError);

            /// GoogleAnalytics Reset Stage
            GAWrapper.LogStageEvent(GAWrapper.StageClearEventAction.reset_stage
                            , SceneData.Instance.WorldNumber + 1
                            , SceneData.AreaNumber + 1
                            , SceneData.StageNumber + 1);
        }

        /// <summary>
        /// Rebuilds all state for the current SceneData stage while the shield blocks input.
        /// DrawStage later lifts the shield one frame after the objects exist.
        /// </summary>
        void SetUpStage()
        {
            SceneData.ShowShield();

            this.playerRoute.Clear();
            this.pointControllers.Clear();
            this.lineControllers.Clear();
            this.nowPointController = null;
            ClearFlag = false;
            SceneData.ColorData.Reset();

            var worldNumber = SceneData.Instance.WorldNumber;
            var areaNumber = SceneData.AreaNumber;
            var stageNumber = SceneData.StageNumber;
            var colorData = SceneData.ColorData;

            // World 0 uses the basic header colored by area. Other worlds use the luminous header,
            // which shows whether this stage has been cleared before.
            if (0 == worldNumber)
            {
                basicHeader.SetActive(true);
                luminousHeader.SetActive(false);

                basicHeader.Set(areaNumber, stageNumber);
                basicHeader.SetBgColor(colorData.GetAreaColor(worldNumber, areaNumber));
                headerRect = basicHeader.Rect;
            }
            else
            {
                basicHeader.SetActive(false);
                luminousHeader.SetActive(true);

                luminousHeader.Set(areaNumber, stageNumber);
                var stgClearPI = StageClearPersistanceInfo.Instance;
                luminousHeader.SetClear(stgClearPI.IsClearStage(worldNumber, areaNumber, stageNumber));
                headerRect = luminousHeader.Rect;
            }

            this.buttonsBGImage.color = colorData.GetAreaColor(worldNumber, areaNumber);
            this.currentStageInfo = SceneData.StageInfo;
            this.drawLineImage.color = colorData.GetDrawLineColor();
            this.currentPoint.Color = colorData.GetPointColor();

            HideDrawLine();
            // The route is empty at this point, so this hides the current-point marker.
            OnPlayerRouteChange();
            DisposeDialog();
            Tutorial();
            // Destroys the previous stage's objects before DrawStage creates new ones under the
            // same roots.
            ClearStage();
            DrawStage();
        }

        void DisposeDialog()
        {
            resultDialogController = null;
            resultDialogType = ClearDialogController.ClearDialogType.None;
        }

        void ClearStage()
        {
            orderAdjuster.Clear();
            pointsRootObject.transform.DestroyChildren();
            linesRootObject.transform.DestroyChildren();
        }

        void DrawStage()
        {
            // Rebuilds the point list from the line list, so points always match the stage's line
            // endpoints.
            this.currentStageInfo.points = PointManager.CreatePointsFromLines(this.currentStageInfo.lines);

            // POINT生成
            List<PointInfo> points = this.currentStageInfo.points;
            for (var i = 0; i < points.Count; i++)
            {
                var point = points[i];
                var pointObject = Instantiate(pointPrefab);
                // The position is set before parenting. SetParent with worldPositionStays false
                // keeps it as the local position under the points root.
                pointObject.transform.localPosition = (Vector3)point.position;
                pointObject.transform.SetParent(pointsRootObject.transform, false);
                var pointScript = pointObject.GetComponent<PointController>();
                pointScript.pointInfo = point;
                this.pointControllers.Add(pointScript);
            }

            // LINE生成
            List<LineInfo> lines = this.currentStageInfo.lines;
            for (var i = 0; i < lines.Count; i++)
            {
                var line = lines[i];
                var obj = Instantiate(linePrefabMap[line.type]);
                obj.name = "line" + i;
                obj.transform.SetParent(linesRootObject.transform, false);
                // Stretches the line between its two endpoints with a thickness of 3.
                LineManager.SetLineTransform(obj.transform as RectTransform, (Vector3)line.beginPosition, (Vector3)line.endPosition, 3f);
                var script = obj.GetComponent<LineController>();
                script.lineInfo = line;
                this.lineControllers.Add(script);
                this.orderAdjuster.AddLine(script);

                // Attaches the line to the controllers at both of its endpoints. It is attached
                // only when that point's info reports a line toward the other endpoint.
                foreach (PointController pointControl in pointControllers)
                {
                    var pointInfo = pointControl.pointInfo;
                    if (pointInfo.position == script.lineInfo.beginPosition)
                    {
                        var connectedLine = pointInfo.GetLine(script.lineInfo.endPosition);
                        if (connectedLine == null) continue;
                        pointControl.lineControllers.Add(script);
                    }
                    else if (pointInfo.position == script.lineInfo.endPosition)
                    {
                        var connectedLine = pointInfo.GetLine(script.lineInfo.beginPosition);
                        if (connectedLine == null) continue;
                        pointControl.lineControllers.Add(script);
                    }
                }
            }

            // Sorts the lines and lifts the shield one frame later, after the new objects are in
            // place. AddTo stops the callback if this component is destroyed first.
            Observable.NextFrame().Subscribe(_ =>
                       {
                           this.orderAdjuster.OrderAll();
                           SceneData.HideShield();
                       }).AddTo(this);
        }

        /// <summary>
        /// Shows each tutorial type once, on its first qualifying stage. The history entry is saved
        /// only when the dialog's callback runs, so closing the dialog is what marks it as seen.
        /// </summary>
        static void Tutorial()
        {
            var applicationPersistanceInfo = ApplicationPersistanceInfo.Instance;
            if (SceneData.IsFirstStageOfAll && !applicationPersistanceInfo.HasTutorialHistory(TutorialType.Normal))
            {
                SceneData.DialogManager.ShowTutorialDialog(TutorialType.Normal, () =>
                {
                    applicationPersistanceInfo.AddTutorialHistory(TutorialType.Normal);
                    applicationPersistanceInfo.Save(false);
                });
            }

            if (SceneData.IsFirstStageOfMultiLine && !applicationPersistanceInfo.HasTutorialHistory(TutorialType.MultiLine))
            {
                SceneData.DialogManager.ShowTutorialDialog(TutorialType.MultiLine, () =>
                {
                    applicationPersistanceInfo.AddTutorialHistory(TutorialType.MultiLine);
                    applicationPersistanceInfo.Save(false);
                });
            }

            if (SceneData.IsFirstStageOfOneWay && !applicationPersistanceInfo.HasTutorialHistory(TutorialType.OneWay))
            {
                SceneData.DialogManager.ShowTutorialDialog(TutorialType.OneWay, () =>
                {
                    applicationPersistanceInfo.AddTutorialHistory(TutorialType.OneWay);
                    applicationPersistanceInfo.Save(false);
                });
            }
        }

        /// <summary>
        /// Scales in every point and fades in every line over 0.8 seconds. The shield is lifted and
        /// onComplete runs only after every animation has reported completion.
        /// </summary>
        void StartAnimation(Action onComplete = null)
        {
            SceneData.ShowShield();

            var duration = 0.8f;

            var pointAnimationCompleteList = new List<IObservable<Unit>>();
            pointControllers.ForEach(pointController =>
                                     {
                                         pointController.ScaleInAnimation(duration, DG.Tweening.Ease.OutCubic);
                                         pointAnimationCompleteList.Add(pointController.OnAnimationCompleteAsObservable());
                                     });

            var lineAnimationCompleteList = new List<IObservable<Unit>>();
            lineControllers.ForEach(lineController =>
                                    {
                                        lineController.FadeInAnimation(duration, DG.Tweening.Ease.OutCubic);
                                        lineAnimationCompleteList.Add(lineController.OnAnimationCompleteAsObservable());
                                    });

            var list = new List<IObservable<Unit>>();
            list.AddRange(pointAnimationCompleteList);
            list.AddRange(lineAnimationCompleteList);

            list.WhenAll().Subscribe(_ =>
                                     {
                                         SceneData.HideShield();

                                         if (null != onComplete)
                                         {
                                             onComplete();
                                         }
                                     });
        }

        /// <summary>
        /// Called once per frame to drive the drag. It hides the guide line and stops when the
        /// stage is cleared, the pointer is over the header or buttons, there is no start point, or
        /// the button is up. Otherwise it draws the guide line from the start point to the pointer
        /// and may commit one line.
        /// </summary>
        void Update()
        {
            if (ClearFlag)
            {
                HideDrawLine();
                return;
            }

            if (!IsDrawableArea())
            {
                HideDrawLine();
                return;
            }

            if (nowPointController == null)
            {
                // Brings back the drag anchor after a release. With an empty route, this method
                // leaves it null.
                if (playerRoute.Count > 0)
                {
                    nowPointController = playerRoute.Last();
                }
                HideDrawLine();
                return;
            }

            // 開始点確定
            if (!Input.GetMouseButton(0))
            {
                // Releasing the button drops the anchor. On the next frame, the branch above
                // restores it to the route's last point.
                SceneData.GameRootController.nowPointController = null;
                HideDrawLine();
                return;
            }


            ShowDrawLineIfHidden();
            var pointerPos = this.PointRootSSMousePosition;
            // Draws the guide line with thickness 1 from the anchor point to the pointer.
            LineManager.SetLineTransform(this.drawLineImage.rectTransform,
                                         nowPointController.transform.localPosition, pointerPos, 1f);

            // Mouse位置によるLineを決定
            LineController focusLine = null;
            float diff = 0.0f;
            // Finds, among lines drawable from the anchor, the one whose direction toward the line
            // object is closest to the pointer direction. Only angles under 10 degrees count. For
            // example, lines at 4 and 8 degrees are both candidates and the 4-degree line wins; a
            // line at 12 degrees is never chosen.
            foreach (LineController line in this.nowPointController.lineControllers)
            {
                if (!line.CanDraw(this.nowPointController.pointInfo))
                {
                    continue;
                }
                float angle = Vector2.Angle(line.transform.localPosition - this.nowPointController.transform.localPosition, pointerPos - this.nowPointController.transform.localPosition);

                if (angle >= 10f)
                {
                    continue;
                }

                if (null == focusLine)
                {
                    focusLine = line;
                    diff = angle;
                    continue;
                }

                if (angle < diff)
                {
                    focusLine = line;
                    diff = angle;
                }
            }

            PointController nextPointController = null;
            foreach (LineController line in this.nowPointController.lineControllers)
            {
                if (!line.CanDraw(this.nowPointController.pointInfo))
                {
                    continue;
                }

                if (focusLine != line)
                {
                    // Clears the preview on every drawable line except the focused one.
                    line.DrawLine(0.0f, false);
                    continue;
                }

                // ポインタが線内にあるかを判定
                var lineInfo = line.lineInfo;
                var beginPos = lineInfo.beginPosition;
                var endPos = lineInfo.endPosition;
                bool isReverse = false;
                // When the anchor sits at the line's end, the endpoints are swapped so progress is
                // measured from the anchor, and the line is drawn in reverse.
                if (Vector2.Distance(nowPointController.transform.localPosition, lineInfo.endPosition) < 0.0001f)
                {
                    beginPos = lineInfo.endPosition;
                    endPos = lineInfo.beginPosition;
                    isReverse = true;
                }

                // Progress is the pointer's straight-line distance from the anchor divided by the
                // line length. For a 200-unit line, a pointer 185 units away gives 0.925 and
                // commits; at 170 units it gives 0.85 and nothing happens.
                var percent = Vector3.Distance(beginPos, pointerPos) / Vector3.Distance(beginPos, endPos);

                if (percent <= 0.9f)
                {
                    continue;
                }

                // The next point is the controller sitting at the far endpoint.
                foreach (PointController point in pointControllers)
                {
                    if (Vector2.Distance(point.transform.localPosition, endPos) < 0.0001f)
                    {
                        nextPointController = point;
                        break;
                    }
                }

                // On the first committed line the start point is added too, so the route begins
                // with it.
                if (playerRoute.Count == 0)
                {
                    AddPlayerRoute(this.nowPointController);
                }

                AddPlayerRoute(nextPointController);
                this.nowPointController = nextPointController;
                line.DrawLine(1.0f, isReverse);
                line.drawLineCount++;

                // The stage is cleared once the route holds as many points as the hint list. For
                // example, a 6-point hint is met after 5 lines.
                if (playerRoute.Count == SceneData.StageInfo.hint.Count)
                {
                    SoundManager.Instance.PlaySE(SoundManager.SEType.ConnectAll);
                    StageClear();
                }
                else
                {
                    SoundManager.Instance.PlaySE(SoundManager.SEType.ConnectOne);
                    if (null != nowPointController)
                    {
                        PointEffect(nowPointController.transform, false);
                        Observable.NextFrame().Subscribe(_ =>
                        {
                            this.orderAdjuster.OrderAll();
                        }).AddTo(this);
                    }
                }
                // At most one line is committed per frame.
                break;
            }
        }

        void ShowDrawLineIfHidden()
        {
            // Raises the guide line's alpha only when it is hidden, so it is not set again every
            // frame.
            if (Mathf.Approximately(drawLineImageRenderer.GetAlpha(), 0f))
            {
                drawLineImageRenderer.SetAlpha(1f);
            }
        }

        void HideDrawLine()
        {
            drawLineImageRenderer.SetAlpha(0f);
        }

        /// <summary>
        /// Locks input through ClearFlag, starts the finishing animation, and records the clear for
        /// metrics and analytics with 1-based numbers and the elapsed seconds.
        /// </summary>
        void StageClear()
        {
            ClearFlag = true;

            FinishProcessShowAnimation();

            var worldNumber = SceneData.Instance.WorldNumber + 1;
            var areaNumber = SceneData.AreaNumber + 1;
            var stageNumber = SceneData.StageNumber + 1;

            // ゲーム終了時に軽く振動させる
            HapticFeedback.Generate(Haptic.FeedBackType.NortificationSuccess);

            // Metrics Recording
            var metrics = MetricsPersistanceInfo.Instance;
            metrics.AddStageClearRecord(DateTime.UtcNow, worldNumber, areaNumber, stageNumber);

            /// GoogleAnalytics Clrea Stage
            GAWrapper.LogStageEvent(GAWrapper.StageClearEventAction.clear_stage
                , worldNumber
                , areaNumber
                , stageNumber);
            GAWrapper.LogStageEvent(GAWrapper.StageClearEventAction.clear_time
                , worldNumber
                , areaNumber
                , stageNumber
                , PastTimeSec());

            GAWrapper.LogStageFinish(worldNumber, areaNumber, stageNumber, (int)PastTimeSec());

            metrics.Save();
        }

        /// <summary>
        /// Wall-clock seconds since the stage started, minus time spent paused, truncated to whole
        /// seconds. For example, started at 100 s, now 190 s, with 30 s paused, gives 60.
        /// </summary>
        long PastTimeSec()
        {
            var totalTime = (long)(Time.realtimeSinceStartup - startStageTimeSec - suspendTimeSecTotal);
            return totalTime;
        }

        /// <summary>
        /// Uses one hint. It reads the number of hint points already open (3 per earlier use)
        /// before raising the count, then after 0.4 seconds animates the next three.
        /// </summary>
        public void ShowHint()
        {
            int nowHintNumber = 3 * UseHintCount;

            UseHintCount++;

            this.currentPoint.SetActive(false);

            Observable.Timer(TimeSpan.FromSeconds(0.4f)).Subscribe(_ =>
            {
                HintAnimation(nowHintNumber);
            });

            /// GoogleAnalytics use hint
            var worldNumber = SceneData.Instance.WorldNumber + 1;
            var areaNumber = SceneData.AreaNumber + 1;
            var stageNumber = SceneData.StageNumber + 1;
            GAWrapper.LogStageEvent(GAWrapper.StageClearEventAction.use_hint
              , worldNumber
              , areaNumber
              , stageNumber);

            // Today's First
            var metrics = MetricsPersistanceInfo.Instance;
            var todayDays = metrics.GetDayCountFromFirstBoot(DateTime.UtcNow);
            // As with stage starts, the day's count is checked before this use is recorded.
            if (metrics.UseHintCountOfDay(todayDays) == 0)
            {
                GAWrapper.LogStageEvent(GAWrapper.StageClearEventAction.today_first_use_hint, worldNumber, areaNumber, stageNumber);
            }

            metrics.AddUseHintRecord(DateTime.UtcNow, worldNumber, areaNumber, stageNumber);
            metrics.Save();
        }

        /// <summary>
        /// Labels the first 3 × UseHintCount hint points, up to the hint list's length, with their
        /// 1-based route order. Hint positions that match no point are skipped.
        /// </summary>
        void ShowCurrentHintPoints()
        {
            int hintNumber = 3 * UseHintCount;

            var hintPointInfos = currentStageInfo.hint;
            for (int i = 0; i < hintNumber; ++i)
            {
                if (hintPointInfos.Count <= i)
                {
                    break;
                }

                var hintPointInfo = hintPointInfos[i];
                var pointController = pointControllers.FirstOrDefault(controller => controller.pointInfo.position == hintPointInfo.position);
                if (pointController == null)
                {
                    continue;
                }

                pointController.AddHintRouteNumber(i + 1);
                pointController.ShowRouteNumber();
            }
        }

        /// <summary>
        /// Erases the player's whole route, then reveals hint points from nowHintNumber up to three
        /// more, capped by the hint count. For example, nowHintNumber 3 with 5 hints opens indices
        /// 3 and 4 as numbers 4 and 5.
        /// </summary>
        void HintAnimation(int nowHintNumber)
        {
            EraseLineAll();

            var hintPointInfos = currentStageInfo.hint;
            var openHintTotal = Math.Min(nowHintNumber + 3, hintPointInfos.Count);

            int loopIndex = 0;
            IObservable<Unit> pointEffectObservable = null;
            for (int i = 0; i < openHintTotal; ++i)
            {
                // まだ見えていないヒントポイントを取得する
                if (i < nowHintNumber)
                {
                    continue;
                }

                var hintPointInfo = hintPointInfos[i];
                var pointController = pointControllers.FirstOrDefault(controller => controller.pointInfo.position == hintPointInfo.position);
                if (pointController == null)
                {
                    continue;
                }

                var index = i;
                // Spaces the reveals 0.6 seconds apart, using loopIndex so that skipped entries
                // leave no gap.
                Observable.Timer(TimeSpan.FromSeconds(0.6f * loopIndex)).Subscribe(_ =>
                {
                    pointEffectObservable = PointEffect(pointController.transform, 1f, 1f, true);
                    pointController.AddHintRouteNumber(index + 1);
                    pointController.ShowRouteNumber();

                    // 最後のヒントポイントが見えたら、Shieldを解除する
                    if (index == openHintTotal - 1)
                    {
                        pointEffectObservable.Subscribe(u =>
                        {
                            SceneData.HideShield();
                        });
                    }
                });

                loopIndex++;
            }
        }

        /// <summary>
        /// Shows the shield, hides the marker and stops the music, then plays a large effect on
        /// every point. Scoring starts only after all effects have finished.
        /// </summary>
        void FinishProcessShowAnimation()
        {
            SceneData.ShowShield();

            this.currentPoint.SetActive(false);
            SoundManager.Instance.StopBGM();

            var completeList = new List<IObservable<Unit>>();
            foreach (var pointController in pointControllers)
            {
                var pointEffectObservable = PointEffect(pointController.transform, 2f, 1.8f, false);
                completeList.Add(pointEffectObservable);
            }

            completeList.WhenAll().Subscribe(_ =>
            {
                FinishProcessCalcScore();
            });
        }

        /// <summary>
        /// Lets StageFinishCommand pick the clear dialog type and grants one hint item for the
        /// hint-point types. It then submits the world's clear count to the leaderboard and the
        /// area's clear count to achievements, saves preferences, and opens the result dialog.
        /// </summary>
        void FinishProcessCalcScore()
        {
            var itemPersistanceInfo = ItemPersistanceInfo.Instance;

            resultDialogType =
                StageFinishCommand.Execute
                (
                    SceneData.Instance.WorldNumber,
                    SceneData.AreaNumber,
                    SceneData.StageNumber
                );

            // ヒントポイント取得ダイアログならポイント付与
            if (resultDialogType == ClearDialogController.ClearDialogType.HintPointAdd
               || resultDialogType == ClearDialogController.ClearDialogType.ReviewRequestWithHintPointAdd)
            {
                itemPersistanceInfo.AddHintItem(1);
                itemPersistanceInfo.Save(false);
            }

            var worldNumber = SceneData.Instance.WorldNumber;

            // Score
            var gameService = GameServiceHelper.Create();
            var stageClearPI = StageClearPersistanceInfo.Instance;
            var totalClearCount = stageClearPI.ClearCountOfWorld(worldNumber);
            gameService.SubmitLeaderBoard(worldNumber, totalClearCount, null);

            // Achievement
            var areaNumber = SceneData.AreaNumber + 1;
            // The area number is 1-based for the achievement, but the 0-based area number is used
            // for the clear-count lookup.
            var areaClearCount = stageClearPI.ClearCountOfLevel(worldNumber, SceneData.AreaNumber);
            gameService.SubmitStageClearAchievement(worldNumber, areaNumber, areaClearCount, totalClearCount, null);

            PlayerPrefsSerializer.Save();

            FinishProcessShowResultDialog();
        }

        void FinishProcessShowResultDialog()
        {
            SceneData.ChangeGameState(SceneData.GameState.Result);

            // Without a clear dialog, finishing the show runs the normal completion. With one, the
            // result dialog stays non-interactive until OnCloseAllDialog turns it back on.
            resultDialogController = SceneData.DialogManager.CreateResultDialog(this.DialogTypeByRemoveAds);
            if (resultDialogType == ClearDialogController.ClearDialogType.None)
            {
                resultDialogController.OnShowComplete += OnResultDialogShowComplete;
            }
            else
            {
                resultDialogController.OnShowComplete += OnResultDialogShowCompleteWithClearDialog;
                resultDialogController.Interactable(false);
            }
            resultDialogController.OnNext += FinishProcessOnResultDialogNext;
            resultDialogController.OnWillHide += OnHideResultDialog;

            resultDialogController.Show();
        }

        void OnHideResultDialog()
        {
            HideParticle();
            AdSwitcher.HideRectangle();
        }

        /// <summary>
        /// Shows the rectangle ad only if the game is still in the Result state. It then removes
        /// the stage objects and starts the particles behind the dialog.
        /// </summary>
        void OnResultDialogShowComplete()
        {
            if (SceneData.IsGameState(SceneData.GameState.Result))
            {
                var sceneData = SceneData.Instance;
                AdSwitcher.ShowRectangle(sceneData.LogLevelNumber, sceneData.LogStageNumber);
            }
            HideDrawLine();
            ClearStage();
            ShowParticle();
        }

        void OnResultDialogShowCompleteWithClearDialog()
        {
            HideDrawLine();
            ClearStage();
            FinishProcessShowClearDialog();
        }

        /// <summary>
        /// Opens the clear dialog chosen during scoring and connects its buttons. Review-type
        /// dialogs open the review page, the lucky-chance dialog plays a video, and the rest close
        /// back to the result dialog.
        /// </summary>
        void FinishProcessShowClearDialog()
        {
            ClearDialogController clearDialog =
                SceneData.DialogManager.ShowClearDialog(this.resultDialogType, SceneData.Instance.WorldNumber, SceneData.AreaNumber);

            switch (resultDialogType)
            {
                case ClearDialogController.ClearDialogType.None:
                    break;

                case ClearDialogController.ClearDialogType.ReviewRequestWithCompleteLevel:
                    GAWrapper.LogDialogEvent(GAWrapper.DialogEventAction.all_clear, GAWrapper.DialogEventLabel.show);
                    clearDialog.OnReviewButtonClickAsObservable().Subscribe(_ =>
                    {
                        OnCloseAllDialog();
                    });
                    break;

                case ClearDialogController.ClearDialogType.ReviewRequestWithHintPointAdd:
                    clearDialog.OnReviewButtonClickAsObservable().Subscribe(currentType =>
                    {
                        Review();
                    });
                    clearDialog.OnCancelButtonClickAsObservable().Subscribe(_ =>
                    {
                        OnCloseAllDialog();
                    });
                    break;

                case ClearDialogController.ClearDialogType.ReviewRequestWithUnlockNextLevel:
                    GAWrapper.LogDialogEvent(GAWrapper.DialogEventAction.next_level_open, GAWrapper.DialogEventLabel.show);
                    clearDialog.OnReviewButtonClickAsObservable().Subscribe(currentType =>
                    {
                        Review();
                        GAWrapper.LogDialogEvent(GAWrapper.DialogEventAction.next_level_open, GAWrapper.DialogEventLabel.tap);
                    });
                    clearDialog.OnCancelButtonClickAsObservable().Subscribe(_ =>
                    {
                        OnCloseAllDialog();
                    });
                    break;

                case ClearDialogController.ClearDialogType.ReviewRequestWithIncentiveChanceAtLevel2:
                    GAWrapper.LogDialogEvent(GAWrapper.DialogEventAction.level2_unlock_chance, GAWrapper.DialogEventLabel.show);
                    clearDialog.OnReviewButtonClickAsObservable().Subscribe(currentType =>
                    {
                        Review();
                        GAWrapper.LogDialogEvent(GAWrapper.DialogEventAction.level2_unlock_chance, GAWrapper.DialogEventLabel.tap);
                    });
                    clearDialog.OnCancelButtonClickAsObservable().Subscribe(_ =>
                    {
                        OnCloseAllDialog();
                    });
                    break;

                case ClearDialogController.ClearDialogType.ReviewRequest:
                    GAWrapper.LogDialogEvent(GAWrapper.DialogEventAction.request, GAWrapper.DialogEventLabel.show);
                    clearDialog.OnReviewButtonClickAsObservable().Subscribe(currentType =>
                    {
                        Review();
                        clearDialog.Hide();
                        GAWrapper.LogDialogEvent(GAWrapper.DialogEventAction.request, GAWrapper.DialogEventLabel.tap);
                    });
                    clearDialog.OnCancelButtonClickAsObservable().Subscribe(_ =>
                    {
                        OnCloseAllDialog();
                    });
                    break;

                case ClearDialogController.ClearDialogType.HintPointAdd:
                    clearDialog.OnReviewButtonClickAsObservable().Subscribe(_ =>
                    {
                        OnCloseAllDialog();
                    });
                    break;

                case ClearDialogController.ClearDialogType.CompleteLevel:
                    clearDialog.OnReviewButtonClickAsObservable().Subscribe(_ =>
                    {
                        OnCloseAllDialog();
                    });
                    break;

                case ClearDialogController.ClearDialogType.UnlockNextLevel:
                    clearDialog.OnReviewButtonClickAsObservable().Subscribe(_ =>
                    {
                        OnCloseAllDialog();
                    });
                    break;

                case ClearDialogController.ClearDialogType.HintPointByMovieAdsLuckyChance:
                    clearDialog.OnReviewButtonClickAsObservable().Subscribe(currentType =>
                    {
                        ShowVideoHint();
                    });
                    clearDialog.OnCancelButtonClickAsObservable().Subscribe(_ =>
                    {
                        OnCloseAllDialog();
                    });
                    break;

                default:
                    GAWrapper.LogException("GameRootController resultDialogType が不正", false);
                    break;
            }

            // For every dialog type, pressing the review button also hides the clear dialog.
            clearDialog.OnReviewButtonClickAsObservable().Subscribe(currentType =>
            {
                clearDialog.Hide();
            });
        }

        /// <summary>
        /// Skips the interstitial when ads are removed or fewer than 3 stages have been cleared in
        /// total. Otherwise the interstitial is shown and its close handler moves on.
        /// </summary>
        void FinishProcessOnResultDialogNext()
        {
            var itemPersistanceInfo = ItemPersistanceInfo.Instance;

            if (itemPersistanceInfo.IsAdsRemoved)
            {
                this.FinishProcessMoveNextGame();
                return;
            }

            if (StageClearPersistanceInfo.Instance.ClearCountOfAll() < 3)
            {
                this.FinishProcessMoveNextGame();
                return;
            }

            var sceneData = SceneData.Instance;
            AdSwitcher.ShowInterstitialNext(OnInterstitialNextClose, sceneData.LogLevelNumber, sceneData.LogStageNumber);
        }

        void OnInterstitialNextClose(AdConfig adConfig, bool result, bool isSkip)
        {
            FinishProcessMoveNextGame();
        }

        void FinishProcessMoveNextGame()
        {
            // Moves to the next stage in the area if there is one, otherwise to level select. For
            // example, with 10 stages, index 8 goes to 9, and index 9 goes to level select.
            if (SceneData.StageNumber + 1 < SceneData.AreaInfo.stages.Count)
            {
                SceneData.StageNumber++;
                SceneData.ChangeGameState(SceneData.GameState.Game);
            }
            else
            {
                SceneData.ChangeGameState(SceneData.GameState.LevelSelect);
            }

            DisposeDialog();
        }


        /// <summary>
        /// Disables interstitials and fades the volume out over 0.4 seconds before the rewarded
        /// video plays.
        /// </summary>
        void ShowVideoHint()
        {
            AdSwitcher.EnableInterstitial = false;
            SoundManager.Instance.FadeVolume(0, 0.4f);
            AdSwitcher.VideoHint.SetAdClosedHandler(OnVideoHintAdCloseHandler);
            AdSwitcher.VideoHint.Show();
        }

        /// <summary>
        /// Restores the volume if sound is on. A failed video shows the not-found dialog, a skipped
        /// one closes without a reward, and a completed one goes through OnCloseClearDialog for the
        /// hint reward.
        /// </summary>
        void OnVideoHintAdCloseHandler(AdConfig config, bool result, bool isSkip)
        {
            if (ApplicationPersistanceInfo.Instance.SoundEnable)
            {
                SoundManager.Instance.FadeVolume(1, 1f);
            }

            if (!result)
            {
                SceneData.DialogManager.ShowMovieNotFoundDialog(OnCloseAllDialog);
            }
            else
            {
                if (isSkip)
                {
                    OnCloseAllDialog();
                }
                else
                {
                    OnCloseClearDialog();
                }
            }
        }

        /// <summary>
        /// Opens the store review page, remembers that the review was done, and returns to the
        /// result dialog.
        /// </summary>
        void Review()
        {
            ReviewUtility.ShowReviewPage("YOUR_ANDROID_APP_ID");

            var applicationPersistanceInfo = ApplicationPersistanceInfo.Instance;
            applicationPersistanceInfo.StoreReviewDone = true;
            applicationPersistanceInfo.Save(false);
            OnCloseAllDialog();
        }

        /// <summary>
        /// Grants one hint item and shows its dialog only for the lucky-chance type. Other types
        /// close straight away.
        /// </summary>
        void OnCloseClearDialog()
        {
            try
            {
                if (!resultDialogController)
                {
                    return;
                }
                if (resultDialogType == ClearDialogController.ClearDialogType.HintPointByMovieAdsLuckyChance)
                {
                    var itemPersistanceInfo = ItemPersistanceInfo.Instance;
                    itemPersistanceInfo.AddHintItem(1);
                    itemPersistanceInfo.Save(false);
                    SceneData.DialogManager.ShowHintGetDialog(itemPersistanceInfo.HintItemCount, () =>
                    {
                        OnCloseAllDialog();
                    });
                }
                else
                {
                    OnCloseAllDialog();
                }
            }
            // resultDialogControllerが破棄された後だとここに入る
            catch (NullReferenceException) { }
        }

        /// <summary>
        /// Re-enables the result dialog and runs the same completion as a result shown without a
        /// clear dialog.
        /// </summary>
        void OnCloseAllDialog()
        {
            resultDialogController.Interactable(true);
            OnResultDialogShowComplete();
        }

        public IObservable<Unit> PointEffect(Transform target, bool withHintSE = true)
        {
            return PointEffect(target, 1.5f, 1.2f, withHintSE);
        }

        /// <summary>
        /// Spawns a point effect under the points root. It copies the target's local position,
        /// which matches because points are children of the same root. The returned observable
        /// fires when the effect's animation ends.
        /// </summary>
        public IObservable<Unit> PointEffect(Transform target, float size, float duration, bool withHintSE)
        {
            var effectObj = SceneData.PointEffect();
            var pointEffect = effectObj.GetComponent<PointEffect>();
            pointEffect.Color = SceneData.ColorData.GetPointColor();

            effectObj.transform.SetParent(this.pointsRootObject.transform, false);
            effectObj.transform.localPosition = target.localPosition;
            pointEffect.Play(size, duration, withHintSE);

            return pointEffect.OnAnimationCompleteAsObservable();
        }

        /// <summary>
        /// Undoes the last drawn line and sorts the lines again.
        /// </summary>
        public void OnBackClick()
        {
            EraseLine();
            this.orderAdjuster.OrderAll();

            /// GoogleAnalytic undo Stage
            GAWrapper.LogStageEvent(GAWrapper.StageClearEventAction.undo_stage
                            , SceneData.Instance.WorldNumber + 1
                            , SceneData.AreaNumber + 1
                            , SceneData.StageNumber + 1);
        }

        public void OnPauseClick()
        {
            SceneData.DialogManager.ShowPauseDialog(PastTimeSec());
        }

        void SyncCurrentPointPosition()
        {
            // The marker is visible only while the route is non-empty, and it sits on the last
            // reached point.
            this.currentPoint.SetActive(playerRoute.Count > 0);
            if (playerRoute.Count > 0)
            {
                var lastPointController = playerRoute.Last();
                Vector3 point = lastPointController.transform.localPosition;
                (this.currentPoint.transform as RectTransform).Position(point.x, point.y);
            }
        }

        void OnPlayerRouteChange()
        {
            SyncCurrentPointPosition();
        }

        void AddPlayerRoute(PointController point)
        {
            this.playerRoute.Add(point);
            OnPlayerRouteChange();
            HapticFeedback.Generate(Haptic.FeedBackType.ImpactMedium);
        }

        /// <summary>
        /// Drops the last point. If only the start point is left, no line remains, so the route is
        /// cleared and the anchor reset. Otherwise the anchor moves to the new last point.
        /// </summary>
        void RemoveLastPlayerRoute()
        {
            playerRoute.RemoveAt(playerRoute.Count - 1);

            if (playerRoute.Count == 1)
            {
                playerRoute.Clear();
                nowPointController = null;
            }
            else
            {
                nowPointController = playerRoute[playerRoute.Count - 1];
            }

            OnPlayerRouteChange();
        }

        /// <summary>
        /// Drawing is allowed only while the pointer is outside both the active header and the
        /// button background.
        /// </summary>
        bool IsDrawableArea()
        {
            var isContainsHeader = headerRect.IsContainsMousePoint();
            var isContainsButtonsBG = ButtonsBGImageTransform.IsContainsMousePoint();
            return !(isContainsHeader || isContainsButtonsBG);
        }

        void EraseLine()
        {

            if (null == playerRoute
                    || playerRoute.Count == 0)
            {
                return;
            }
            // The line to erase is the one between the last two route points, looked up from the
            // earlier point's side.
            PointController lastRoute = playerRoute[playerRoute.Count - 1];
            PointController beforeLastRoute = playerRoute[playerRoute.Count - 2];
            LineController line = beforeLastRoute.GetLineController(lastRoute.pointInfo.position);

            if (line == null)
            {
                return;
            }

            line.EraseLine();
            RemoveLastPlayerRoute();
        }

        void EraseLineAll()
        {
            // Erases every line in both directions and empties the route, so the hint animation
            // starts from a blank board.
            lineControllers.ForEach(line => line.EraseLineBoth());
            playerRoute.Clear();
            nowPointController = null;
        }

        static void ShowParticle()
        {
            var f2DF = Particle2DFactory.Instance;
            var itemPI = ItemPersistanceInfo.Instance;
            bool hasUnlimitedItem = itemPI.HasRemoveAdsItem || itemPI.HasCompletePackItem;
            // Sets the particle origin at y 2 when either ad-free item is owned, and at y 4
            // otherwise.
            f2DF.Origin = new Vector2(0f, hasUnlimitedItem ? 2f : 4f);
            f2DF.Play();
        }

        static void HideParticle()
        {
            Particle2DFactory.Instance.Clear();
        }
    }
}
