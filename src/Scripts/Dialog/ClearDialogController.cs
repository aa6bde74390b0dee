/*
 * Controls the stage-clear and review dialog. A caller uses Show to record the dialog type, world
 * and area, then fills in the title, texts and buttons through the setters. Review clicks are
 * emitted as the dialog type current at click time, and cancel clicks destroy the dialog. Texts
 * are cleared and the animation is hidden in Awake until PlayAnimationClip runs.
 */
using System;
using DG.Tweening;
using System.Text;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

// ReSharper disable InconsistentNaming

public class ClearDialogController : MonoBehaviour
{
	public enum ClearDialogType
	{
		None,
		ReviewRequestWithCompleteLevel,
		ReviewRequestWithHintPointAdd,
		ReviewRequestWithUnlockNextLevel,
		ReviewRequestWithIncentiveChanceAtLevel2,
		ReviewRequest,
		HintPointAdd,
		CompleteLevel,
		UnlockNextLevel,
		HintPointByMovieAdsLuckyChance
	}

	[SerializeField]
	private Color onlyOneButtonColor;

	[SerializeField]
	private Text titleText;

	[SerializeField]
	private Text messageHeaderText;

	[SerializeField]
	private Text messageBodyText;

	[SerializeField]
	private Text reviewButtonText;

	[SerializeField]
	private Image reviewButtonBg;

	[SerializeField]
	private Text cancelButtonText;

	[SerializeField]
	private Button reviewButton;

	[SerializeField]
	private Button cancelButton;

	[SerializeField]
	private GameObject animation;

	/// <summary>
	/// Overwritten by Show and read on each review click, so a later Show changes what the next
	/// click emits.
	/// </summary>
	[SerializeField]
	private ClearDialogType currentType = ClearDialogType.None;

	private int worldNumber;
	private int areaNumber;

	void Awake()
	{
		this.titleText.Clear();
		this.messageHeaderText.Clear();
		this.messageBodyText.Clear();
		this.reviewButtonText.Clear();
		this.cancelButtonText.Clear();

		this.animation.SetActive(false);
	}

	void Start()
	{
		// Callers may subscribe to the same stream as well; each cancel click both notifies them
		// and destroys the dialog.
		this.OnCancelButtonClickAsObservable()
			.Subscribe(_ =>
			{
				this.Hide();
			});
	}

	public void Show(ClearDialogType type, int worldNumber, int areaNumber)
	{
		this.currentType = type;
		this.worldNumber = worldNumber;
		this.areaNumber = areaNumber;
	}

	public IObservable<ClearDialogType> OnReviewButtonClickAsObservable()
	{
		return this.reviewButton.OnClickAsObservable()
			.Select(_ =>
			{
				return this.currentType;
			});
	}

	public IObservable<Unit> OnCancelButtonClickAsObservable()
	{
		return this.cancelButton.OnClickAsObservable();
	}

	public void SetCompleteAnimationAndText()
	{
		// Uses the world and area stored by Show, so Show must be called first.
		var colorHex = Main.Game.SceneData.ColorData.GetAreaColor(worldNumber, areaNumber).ToHexString();
		var levelName = StageHelper.LevelName(worldNumber, areaNumber);
		var sbHeader = new StringBuilder();
		sbHeader.AppendFormat("<color={0}>{1}</color>", colorHex, levelName);
		sbHeader.AppendLine();
		sbHeader.Append(TextData.Text(402));
		this.messageHeaderText.text = sbHeader.ToString();

		var pos = this.animation.transform.localPosition;
		// Moves the animation down 80 units on each call, so repeated calls add up.
		pos.y -= 80;
		this.animation.transform.localPosition = pos;
	}

	public void PlayAnimationClip()
	{
		this.animation.SetActive(true);
	}

	public void SetTitle(string text)
	{
		this.titleText.text = text;
	}

	public void SetReviewButtonLabel(string label)
	{
		this.reviewButtonText.text = label;
	}

	public void SetCancelButtonLabel(string label)
	{
		this.cancelButtonText.text = label;
	}

	public void ShowYesButtonOnly()
	{
		// Hides cancel, moves the review button into cancel's position, relabels it with text 101
		// and recolors it as the only button.
		this.cancelButton.SetActive(false);
		this.reviewButtonText.text = TextData.Text(101);

		this.reviewButton.transform.localPosition = this.cancelButton.transform.localPosition;

		this.reviewButtonBg.color = this.onlyOneButtonColor;
	}

	public void SetDialogTextCode(int titleTextCode, int messageHeaderCode, int messageBodyCode = -1)
	{
		// The title goes through string.Format with no arguments, so doubled braces in the text
		// become single braces.
		this.titleText.text = string.Format(TextData.Text(titleTextCode));
		var itemInfo = ItemPersistanceInfo.Instance;
		var sb = new StringBuilder();
		// A code of -1 skips that part. Both templates get the one-based area as {0}, the next
		// area as {1} and the hint count as {2}, so area 0 gives 1 and 2. The header is followed
		// by two line breaks.
		if(messageHeaderCode != -1)
		{
			sb.AppendFormat(TextData.Text(messageHeaderCode),
				this.areaNumber + 1,this.areaNumber + 2,
				itemInfo.HintItemCount);
			sb.AppendLine();
			sb.AppendLine();
		}
		if(messageBodyCode != -1)
		{
			sb.AppendFormat(TextData.Text(messageBodyCode),
				this.areaNumber + 1,this.areaNumber + 2,
				itemInfo.HintItemCount);
		}
		this.messageBodyText.text = sb.ToString();
	}

	public void SetDialogText(string title, string message, string body)
	{
		this.titleText.text = title;

		// The message and body are separated by an empty line.
		var sb = new StringBuilder();
		sb.Append(message);
		sb.AppendLine();
		sb.AppendLine();
		sb.Append(body);
		this.messageBodyText.text = sb.ToString();
	}

	public void Hide()
	{
		Destroy(this.gameObject);
	}
}
