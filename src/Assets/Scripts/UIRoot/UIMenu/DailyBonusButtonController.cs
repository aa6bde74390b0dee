/*
 * Shows the daily bonus button in one of three states that DailyBonusManager reports: an On button
 * that claims the bonus, an Off button with a countdown, or neither. While enabled, a coroutine
 * punches the On button's scale every seven seconds for as long as the bonus can be claimed.
 * Claiming adds one hint, saves, checks the bonus out with the manager, and shows a dialog with
 * haptic feedback.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Main.Game;

public class DailyBonusButtonController : MonoBehaviour 
{
	[SerializeField] private Button On;
	[SerializeField] private Button Off;
	[SerializeField] private Text OffText;
	private readonly static string dateTimeFormat = "{0:D2}:{1:D2}:{2:D2}";
	/// <summary>
	/// Seven-second pause between attention pulses; the same instance is reused on every loop.
	/// </summary>
	private readonly WaitForSeconds WaitSeconds = new WaitForSeconds(1f * 7);
	private DailyBonusManager manager;
	private RectTransform onButtonTransform;
	private DailyBonusManager.State currentState;
	private Tweener doPunchScale;
	
	private void Awake()
	{
		onButtonTransform = On.transform as RectTransform;
		// Both buttons start hidden until Start applies the manager's current state.
		On.SetActive(false);
		Off.SetActive(false);
		OffText.text = string.Empty;
	}

	private void Start()
	{
		manager = DailyBonusManager.Instance;
		SetTimeText(manager.SecTimeUntilNextLoginBonus);
		SetState(manager.CurrentState);

		manager.OnUpdateState += state => SetState(state);
		manager.OnUpdateTime += SetTimeText;
		
		On.onClick.AddListener(() =>
		{
			var info = ItemPersistanceInfo.Instance;
			info.AddHintItem(1);
			info.Save();
			DailyBonusManager.Instance.CheckOutBonus();
			SceneData.DialogManager.ShowDailyBonusDialog();
			HapticFeedback.Generate(Haptic.FeedBackType.NortificationSuccess);
			GAWrapper.LogDailyBonusEvent();
		});
	}

	private void OnEnable()
	{
		// Started by name so that StopCoroutine can stop it by the same name in OnDisable.
		StartCoroutine("RepeatAnimate");
	}

	private void OnDisable()
	{
		StopCoroutine("RepeatAnimate");
	}

	private IEnumerator RepeatAnimate()
	{
		while (true)
		{
			if (currentState == DailyBonusManager.State.EnableBonus)
			{
				Animate();
			}
			
			yield return WaitSeconds;
		}
	}
	
	private void Animate()
	{
		doPunchScale.Kill(false);
		// The running punch is killed and the scale is reset to one, so pulses never stack or
		// drift.
		onButtonTransform.localScale = Vector3.one;
		doPunchScale = onButtonTransform.DOPunchScale(new Vector3(0.5f, 0.5f), 0.8f, 6);
	}

	private void SetTimeText(double? doubleTimeSec)
	{
		// A null time clears the countdown text.
		if (doubleTimeSec == null)
		{
			OffText.text = string.Empty;
			return;
		}

		// The fraction is dropped: 3725.9 becomes 3725 and shows as 01:02:05. Hours do not wrap at
		// 24.
		var timeSec = (int) (doubleTimeSec.Value);
		var hour = timeSec / 60 / 60;
		var minute = (timeSec / 60) % 60;
		var second = timeSec % 60;
		OffText.text = string.Format(dateTimeFormat, hour, minute, second);
	}

	public void SetState(DailyBonusManager.State state)
	{
		currentState = state;
		
		switch (state)
		{
			case DailyBonusManager.State.EnableBonus:
				On.SetActive(true);
				Off.SetActive(false);
				// Entering EnableBonus pulses at once instead of waiting for the next loop tick.
				Animate();
				break;
			case DailyBonusManager.State.Wait:
				On.SetActive(false);
				Off.SetActive(true);
				break;
			case DailyBonusManager.State.None:
				On.SetActive(false);
				Off.SetActive(false);
				break;
		}
	}
}
