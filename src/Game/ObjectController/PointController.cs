/*
 * Drives one point on the puzzle board. On Awake it takes the point colour, shrinks to a third and
 * remembers that scale; ScaleInAnimation grows it from zero back to that scale and signals once
 * through the completion observable; Update cycles through its hint route numbers. Dragging over
 * it marks it as the current point on the shared GameRootController, but only when the player's
 * route is empty or ends at this point. GetLineController finds a traced line between this point
 * and another position.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Main.Common;
using Main.Data;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Main.Game
{
	[RequireComponent(typeof(RectTransform))]
	public class PointController
		: MonoBehaviour
		, IDragHandler
	{
		public Image image;

		/// <summary>
		/// 自分の pointInfo
		/// </summary>
		public PointInfo pointInfo;

		/// <summary>
		/// なぞるのに成功した LineController を格納する
		/// </summary>
		public List<LineController> lineControllers;

		/// <summary>
		/// Hint の番号を格納する List
		/// </summary>
		public List<int> routeNumbers;

		/// <summary>
		/// Hint の番号を表示する
		/// </summary>
		public Text routeNumberText;

		/// <summary>
		/// ゲーム開始時のスケール
		/// </summary>
		private Vector2 defaultLocalScale;

		private readonly Subject<Unit> onAnimationComplete = new Subject<Unit>();

		/// <summary>
		/// アニメーションを再生する
		/// </summary>
		public void ScaleInAnimation(float duration, Ease ease)
		{
			rectTransform.localScale = Vector3.zero;
			rectTransform.DOScale(defaultLocalScale, duration).SetEase(ease).OnComplete(() => {
				onAnimationComplete.OnNext(Unit.Default);
				// Completing the subject right after the single OnNext means subscribers get one
				// notification.
				onAnimationComplete.OnCompleted();
			});
		}

		/// <summary>
		/// アニメーションが終了した事を通知する
		/// </summary>
		public IObservable<Unit> OnAnimationCompleteAsObservable()
		{
			return onAnimationComplete;
		}

		private RectTransform _rectTransform;

		private RectTransform rectTransform {
			// Cached on first access from the transform, which the RequireComponent attribute
			// makes a RectTransform.
			get { return _rectTransform ?? (_rectTransform = transform as RectTransform); }
			set { _rectTransform = value; }
		}

		private void Awake()
		{
			image.color = SceneData.ColorData.GetPointColor();

			// 通常スケールだと ポイントが大きすぎるので、その事に気づいて調整した
			transform.localScale = transform.localScale / 3f;
			// スケールを記憶
			defaultLocalScale = transform.localScale;

			routeNumbers = new List<int>();
			lineControllers = new List<LineController>();
		}

		private void Update()
		{
			// Hint 番号置き場が空なら次行わない
			if (routeNumbers.Count == 0)
			{
				routeNumberText.text = string.Empty;
				return;
			}

			// 順に表示するために、Mod で回している
			if (routeNumbers.Count == 1)
			{
				routeNumberText.text = routeNumbers[0].ToString();
			} else
			{
				// Shows one number per second of real time: with [3, 7] at 5.4 seconds, 5 % 2 is
				// 1, so 7 is shown.
				routeNumberText.text = routeNumbers[(int) (Time.realtimeSinceStartup) % routeNumbers.Count].ToString();
			}
		}

		public void OnDrag(PointerEventData pointerEventData)
		{
			// なぞっている線の最後の位置が自分でなければ何もしない
			if (0 < SceneData.GameRootController.playerRoute.Count &&
				SceneData.GameRootController.playerRoute[SceneData.GameRootController.playerRoute.Count - 1] != this)
			{
				return;
			}

			// クリック(ドラッグ)してるならさっき触った場所を変える
			SceneData.GameRootController.nowPointController = this;
		}

		/// <summary>
		/// 自分から引数の位置に伸びてる線が居るlineControllerを取得する
		/// なぞったことのある線を取得して、なぞっている方向の線だったらそれを返す
		/// </summary>
		/// <returns>The line controller.</returns>
		/// <param name="endPosition">End position.</param>
		public LineController GetLineController(Vector2 endPosition)
		{
			// Closed 線は除いて、既に端が現在地の線を検索して、ライン情報が一致したら返す
			for (var i = 0; i < lineControllers.Count; i++)
			{
				var line = lineControllers[i];
				// Closed lines are skipped, and a line matches in either direction, so a line from
				// B to A is returned when asked from A toward B.
				if (line.lineInfo.type == LineInfo.Type.Closed)
				{
					continue;
				}

				//正順は一緒
				if (line.lineInfo.beginPosition == pointInfo.position &&
				    line.lineInfo.endPosition == endPosition)
				{
					return line;
				}
				//逆順
				if (line.lineInfo.endPosition == pointInfo.position &&
					line.lineInfo.beginPosition == endPosition)
				{
					return line;
				}
			}

			// 見つからなかったので null を返す
			return null;
		}

		/// <summary>
		/// Hint の時に番号をこの PointController にセットしていくための処理
		/// </summary>
		/// <param name="routeNumber">Route number.</param>
		public void AddHintRouteNumber(int routeNumber)
		{
			// Duplicates are ignored, so each number appears only once in the cycle.
			if (!routeNumbers.Contains(routeNumber))
			{
				routeNumbers.Add(routeNumber);
			}
		}

		public void ShowRouteNumber()
		{
			TextExtensions.SetAlpha(routeNumberText, 1f);
		}
	}
}
