/*
 * Plays a one-shot flash. Play tints the image with Color, grows it from zero to pointSize while
 * fading it out over duration, and optionally plays the hint sound; at the end it signals
 * completion once and destroys its own object.
 */
using System;
using DG.Tweening;
using Main.Game;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 点を再生するエフェクト
/// </summary>
public class PointEffect : MonoBehaviour
{
    [SerializeField] private Image flashImage;

    public Color Color { get; set; }

	private readonly Subject<Unit> onAnimationComplete = new Subject<Unit>();

    /// <summary>
    /// 表示と非表示のアニメーションを再生する
    /// </summary>
    public void Play(float pointSize = 1.2f, float duration = 1.4f, bool withHintSE = true)
    {
	    // Color must be set before Play, since it is read only here.
	    flashImage.color = Color;

		// 勢いを上げて、透明度を変更するアニメーションを再生
	    transform.localScale = Vector3.zero;
		var sequence = DOTween.Sequence();
		sequence.Append( transform.DOScale(pointSize, duration).SetEase(Ease.OutCirc) )
		        .Join( flashImage.DOFade(0f, duration).SetEase(Ease.OutCirc) )
		        .OnComplete(() => {
			        onAnimationComplete.OnNext(Unit.Default);
			        onAnimationComplete.OnCompleted();
			        // The object is destroyed right after the notification, so subscribers must
			        // attach before the animation ends.
			        Destroy(gameObject);
				});

	    if (withHintSE)
	    {
			SoundManager.Instance.PlaySE(SoundManager.SEType.Hint);
	    }
    }

    /// <summary>
    /// アニメーションが終了した事を通知する
    /// </summary>
    public IObservable<Unit> OnAnimationCompleteAsObservable()
    {
	    return onAnimationComplete;
    }
}
