/*
 * Horizontal two-page scroll rect that snaps to whole pages, where normalizedPosition.x 0 is page
 * 0 and 1 is page 1. SetPage or the end of a drag picks a target, and Update eases toward it each
 * frame. Once it lands on a new page, it updates CurrentPageIndex and publishes the index.
 * prevIndex and nextIndex track the page being left and the one being approached.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class SnapScrollRect: ScrollRect {
	private static readonly float PageSizeX = 1242f;
	private static readonly float CompletionValueSize = 0.6f;
	private Vector2 targetPosition;
	private float dragBeginPosition;
	private bool dragging = false;

	private int prevIndex;
	private int nextIndex;

	public int CurrentPageIndex { get; private set; }

	private readonly Subject<int> pageIndexChangeObservable =
		new Subject<int>();

	protected override void Start() {
		base.Start();
		// 初期ページにスナップさせる
		normalizedPosition = targetPosition;
	}

	public IObservable<int> OnPageIndexChangeObservable() {
		return pageIndexChangeObservable;
	}

	/// <summary>
	/// 指定したインデックスのページにスナップさせる
	/// </summary>
	/// <param name="index"></param>
	public void SetPage(int index) {
		// Requests for the page already targeted are ignored, so no duplicate notification
		// follows.
		if(nextIndex == index) {
			return;
		}
		prevIndex = nextIndex;
		nextIndex = index;
		targetPosition = SnapPosition(nextIndex);
	}

	public override void OnBeginDrag(PointerEventData eventData) {
		base.OnBeginDrag(eventData);
		// 今どっち指してるー？
		dragBeginPosition = normalizedPosition.x;
		// Records the page the drag started from, so Update can tell whether the snap after
		// release changed pages.
		prevIndex = CurrentPageIndex;
		dragging = true;
	}

	public override void OnEndDrag(PointerEventData eventData) {
		base.OnEndDrag(eventData);

		nextIndex = SnapPageIndex();
		targetPosition = SnapPosition(nextIndex);

		dragging = false;
	}

	void Update() {
		if(dragging || normalizedPosition == targetPosition) { // ドラッグ中かターゲットと等しい場合はスキップ
			return;
		}
		// 吸着中
		if(Vector2.Distance(normalizedPosition, targetPosition) > 0.0800f) {
			// Moves 14 × deltaTime of the remaining gap each frame, about 23 percent at 60 fps.
			// Within 0.08 it jumps exactly onto the target.
			normalizedPosition = Vector2.Lerp(normalizedPosition, targetPosition, 14f * Time.deltaTime);
		} else { // 吸着完了
			normalizedPosition = targetPosition;
			// Notifies only when the landing page differs from the one the move started from.
			if(prevIndex == nextIndex) {
				return;
			}
			CurrentPageIndex = nextIndex;
			// ページが変わったことを通知する
			pageIndexChangeObservable.OnNext(nextIndex);
			prevIndex = nextIndex;
		}
	}
    
	private int SnapPageIndex() {

		var comp = 0f;
		// Pushes the position 0.6 toward the drag direction before rounding, so a short swipe
		// turns the page. Example: a drag from 0 to 0.1 gives round(0.7) = 1, and one from 1 back
		// to 0.9 gives round(0.3) = 0. No net movement counts as leftward, and the result is
		// clamped to 0 or 1.
		if(dragBeginPosition - normalizedPosition.x <= 0) { // コンテンツは左方向に移動している場合
			comp = CompletionValueSize;
		} else { // コンテンツは右方向に移動している場合
			comp = -CompletionValueSize;
		}
		var nextIndex = Mathf.RoundToInt(normalizedPosition.x + comp);
		nextIndex = Mathf.Clamp(nextIndex, 0, 1);
		return nextIndex;
	}

	private Vector2 SnapPosition(int index) {
		// コンテンツをスナップさせる先の座標(normalizedPosition参照)
		return new Vector2(index, normalizedPosition.y);
	}
}
