/*
 * Daily bonus dialog. It starts one canvas height above its place, slides down with an ease-out
 * while showing texts and the current hint count, and plays the hint sound. On OK it slides back
 * up and destroys its GameObject when the tween completes.
 */
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class DailyBonusDialogController : MonoBehaviour
{
	[SerializeField]
	private Button okButton;

	[SerializeField]
	private Text titleText;

	[SerializeField]
	private Text messageText;

	[SerializeField]
	private Text okButtonText;

	void Awake()
	{
		var rectTransform = (this.transform as RectTransform);
		// Offsets the dialog off-screen before the first frame so the tween in Start can move it
		// to local y 0.
		rectTransform.AddY(CanvasHelper.Size.y);
		this.titleText.text = string.Empty;
		this.okButtonText.text = string.Empty;
	}

	void Start()
	{
		this.okButton.OnClickAsObservable()
			.Subscribe(_ =>
			{
				this.Hide();
			});

		this.titleText.text = TextData.Text(100);

		var hintPoint = "<color=#26af55><b>" + ItemPersistanceInfo.Instance.HintItemCount.ToString() + " </b></color>";
		// Format arguments 0 and 1 are null; the colored hint count fills placeholder {2}.
		this.messageText.text = string.Format(TextData.Text(410), null, null, hintPoint);
		this.okButtonText.text = TextData.Text(101);

		this.transform.DOLocalMoveY(0.0f, 0.8f)
			.SetEase(Ease.OutExpo);

		Main.Game.SoundManager.Instance.PlaySE(Main.Game.SoundManager.SEType.Hint);
	}

	public void Hide()
	{
		this.transform.DOLocalMoveY(CanvasHelper.Size.y, 0.14f)
			.OnComplete(() =>
			{
				Destroy(this.gameObject);
			});
	}
}
