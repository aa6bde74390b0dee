/*
 * Pulses a UI image in an endless loop: Play starts a looping sequence that fades the image out
 * over 1.2 s while scaling it to 2 over 1 s, and OnDestroy kills that tween.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

public class CurrentPoint : MonoBehaviour {

	[SerializeField]
	private Image image;

	private RectTransform rectTransform;

	private Sequence sequence;

	public Color Color {
		set {
			image.color = value;
		}
	}

	private void Awake() {
		rectTransform = transform as RectTransform;
	}

	public void Play() {
		sequence = DOTween.Sequence().Join(image.DOFade(0, 1.2f)).Join(rectTransform.DOScale(2, 1).SetEase(Ease.OutCubic)).SetLoops(-1);
	}

	private void OnDestroy() {
		sequence.Kill();
		sequence = null;
	}
}
