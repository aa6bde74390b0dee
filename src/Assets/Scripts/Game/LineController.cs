/*
 * Drives one drawable line segment of the puzzle: it decides whether another stroke may pass over
 * it, widens a paint image to show how far a stroke has gone, tracks whether the line is full, and
 * plays a fade-in that depends on the line type. CanDraw reads drawLineCount against the type's
 * limit. DrawLine paints paintImage1 while the count is 0 and paintImage2 once it is 1 or more.
 * EraseLine clears the image of the latest pass and lowers the count, while DrawLine never changes
 * it. When a fade-in finishes, a single notification goes out through
 * OnAnimationCompleteAsObservable.
 */
using System;
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Main.Data;

namespace Main.Game
{
    public class LineController : UnityEngine.MonoBehaviour {
        /// <summary>
        /// Local x offset at which Start places the arrow image of a one-way line.
        /// </summary>
        public static readonly float ArrowDistanceFromPoint = 110f;

        /// <summary>
        /// Passes already drawn over this line: 0 makes DrawLine use paintImage1, 1 or more makes
        /// it use paintImage2, and EraseLine decrements it.
        /// </summary>
        public int drawLineCount = 0;

        public LineInfo lineInfo = default (LineInfo);

        /// <summary>
        /// Becomes true when a pass completes on paintImage2, or on paintImage1 for any type except
        /// Twice; EraseLine resets it.
        /// </summary>
        public bool IsFilled { get; private set; }

        [SerializeField] private Image baseImage;
        [SerializeField] private Image paintImage1;
        [SerializeField] private Image paintImage2;
        [SerializeField] private Image arrowImage;
        [SerializeField] private Image initialImage;

        /// <summary>
        /// Sibling index saved when a pass completes, so EraseLine can put the line back at that
        /// place in the draw order.
        /// </summary>
        private int lastSiblingIndex;
        
        public Action<LineController> OnFill;

        private readonly UniRx.Subject<UniRx.Unit> onAnimationComplete = new UniRx.Subject<UniRx.Unit>();

        private Vector2 defaultLocalScale;
        private Color defaultColor;
        
        private void Start()
        {
            // The scale is divided by 3 before it is stored, so defaultLocalScale holds the
            // reduced size (for example 3 becomes 1).
            transform.localScale /= 3f;
            defaultLocalScale = transform.localScale;
            
            defaultColor = initialImage.color;
            
            // Paint images start at zero width so the line looks empty until DrawLine widens them.
            paintImage1.rectTransform.sizeDelta = new Vector2(0, paintImage1.rectTransform.sizeDelta.y);

            // paintImage2 is optional, and lines without it skip this reset.
            if (paintImage2 != null)
                paintImage2.rectTransform.sizeDelta = new Vector2(0, paintImage2.rectTransform.sizeDelta.y);

            if (arrowImage)
            {
                arrowImage.rectTransform.X(ArrowDistanceFromPoint);
            }
        }

        /// <summary>
        /// Returns whether a new pass may start from pointInfo: Normal and OneWay allow one pass,
        /// Twice allows two, and Closed allows none.
        /// </summary>
        public bool CanDraw(PointInfo pointInfo)
        {
            switch (lineInfo.type)
            {
                case LineInfo.Type.Normal:
                {
                    if (1 <= drawLineCount)
                        return false;
                    break;
                }
                case LineInfo.Type.OneWay:
                {
                    // For a one-way line the line at the far end is checked: starting at
                    // beginPosition looks up the line at endPosition, and the reverse also holds.
                    var aimPosition = (pointInfo.position == lineInfo.beginPosition) ? lineInfo.endPosition : lineInfo.beginPosition;
                    var aimLine = pointInfo.GetLine(aimPosition);
                    if (aimLine.type == LineInfo.Type.Closed)
                        return false;
                    if (1 <= drawLineCount)
                        return false;
                    break;
                }
                case LineInfo.Type.Twice:
                {
                    if (2 <= drawLineCount)
                        return false;
                    break;
                }
                case LineInfo.Type.Closed:
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// drawRate is the painted share of the parent width; a parent 300 wide with rate 0.5 gives
        /// a 150-wide image. reverseFlag anchors the image on the right edge so it grows from the
        /// other end.
        /// </summary>
        public void DrawLine(float drawRate, bool reverseFlag)
        {
            UnityEngine.UI.Image aimImage = paintImage1;
            if (1 <= drawLineCount)
                aimImage = paintImage2;

            var parent = aimImage.transform.parent.GetComponent<RectTransform>();
            aimImage.rectTransform.sizeDelta = new Vector2(parent.sizeDelta.x * drawRate, aimImage.rectTransform.sizeDelta.y);

            // Only an exact rate of 1 counts as a finished pass: it sets the final colour, raises
            // OnFill and decides IsFilled. Smaller rates only get the in-progress colour.
            if (drawRate == 1)
            {
                aimImage.color = SceneData.ColorData.GetLineColor();

                // The index is captured before the OnFill handlers run.
                lastSiblingIndex = transform.GetSiblingIndex();

                if (OnFill != null)
                    OnFill(this);

                if (aimImage == paintImage2)
                    IsFilled = true;
                else
                    IsFilled = (lineInfo.type != LineInfo.Type.Twice);
            }
            else
            {
                aimImage.color = SceneData.ColorData.GetDrawLineColor();
            }
            if (reverseFlag)
            {
                aimImage.rectTransform.pivot = new Vector2(1, 0.5f);
                aimImage.rectTransform.anchorMin = new Vector2(1, 0.5f);
                aimImage.rectTransform.anchorMax = new Vector2(1, 0.5f);
            }
            else
            {
                aimImage.rectTransform.pivot = new Vector2(0, 0.5f);
                aimImage.rectTransform.anchorMin = new Vector2(0, 0.5f);
                aimImage.rectTransform.anchorMax = new Vector2(0, 0.5f);
            }
        }

        /// <summary>
        /// With a count of 2 it clears paintImage2, and with a count of 1 it clears paintImage1,
        /// then it decrements the count. A count of zero or less is reset to 0 and nothing is
        /// cleared. The sibling index and IsFilled are reset in every case.
        /// </summary>
        public void EraseLine()
        {
            transform.SetSiblingIndex(lastSiblingIndex);
            IsFilled = false;
            if (drawLineCount <= 0)
            {
                drawLineCount = 0;
                return;
            }
            var aimImage = paintImage1;
            if (2 <= drawLineCount)
                aimImage = paintImage2;
            aimImage.rectTransform.sizeDelta = new Vector2(0, aimImage.rectTransform.sizeDelta.y);
            drawLineCount--;
        }
        
        public void EraseLineBoth()
        {
            // Each EraseLine call lowers the count by one, so this loop clears both images of a
            // Twice line.
            while (drawLineCount > 0)
            {
                EraseLine();
            }
        }

        /// <summary>
        /// Closed lines reuse the Normal fade, and any other type throws.
        /// </summary>
        public void FadeInAnimation(float duration, Ease ease)
        {
            switch (lineInfo.type)
            {
                case LineInfo.Type.Normal:
                    NormalLineAnimation(duration, ease);
                    break;
                case LineInfo.Type.Twice:
                    TwiceLineAnimation(duration, ease);
                    break;
                case LineInfo.Type.OneWay:
                    OneWayAnimation(duration, ease);
                    break;
                case LineInfo.Type.Closed:
                    NormalLineAnimation(duration, ease);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public IObservable<Unit> OnAnimationCompleteAsObservable()
        {
            // The subject completes after its first value, so subscribers get one notification and
            // any later completion on this instance emits nothing.
            return onAnimationComplete;
        }

        private void NormalLineAnimation(float duration, Ease ease)
        {
            initialImage.SetAlpha(0f);
            initialImage.DOFade(1f, duration).SetEase(ease).OnComplete(OnAnimationComplete);
        }

        private void TwiceLineAnimation(float duration, Ease ease)
        {
            initialImage.SetAlpha(0f);
            // The initial image fades in over the full duration, then crossfades to the base image
            // over half of it; a duration of 1 takes 1.5 in total.
            DOTween.Sequence()
                .Append(initialImage.DOFade(1f, duration).SetEase(ease))
                .Append(baseImage.DOFade(1f, duration * 0.5f).SetEase(ease))
                .Join(initialImage.DOFade(0f, duration * 0.5f).SetEase(ease))
                .OnComplete(OnAnimationComplete);
        }

        private void OneWayAnimation(float duration, Ease ease)
        {
            initialImage.SetAlpha(0f);
            arrowImage.SetAlpha(0f);
            // The initial image fades in first, then the arrow, each over the full duration, so
            // the whole sequence lasts twice the duration.
            DOTween.Sequence()
                .Append(initialImage.DOFade(1f, duration).SetEase(ease))
                .Append(arrowImage.DOFade(1f, duration).SetEase(ease))
                .OnComplete(OnAnimationComplete);
        }

        private void OnAnimationComplete()
        {
            onAnimationComplete.OnNext(Unit.Default);
            onAnimationComplete.OnCompleted();
        }
    }
}
