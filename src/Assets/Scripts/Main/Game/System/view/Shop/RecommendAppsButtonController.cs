/*
 * Runs a free-hint reward on a 24-hour timer kept by TimerFlag under one key. The first Start
 * registers the timer and shows the badge. Clicks count only while ServerTimeManager is synced; if
 * the timer can be consumed at the server time, it is consumed, one hint item is added and saved,
 * and the badge hides. Each click logs to analytics and raises OnClickEvent with whether a reward
 * was given. A coroutine polls the server clock to turn the badge back on once the interval has
 * passed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class RecommendAppsButtonController: MonoBehaviour {
	public static string TimerFlagKeyRecommendApp = "TimerFlagKeyRecommendApp";
	public event Action<bool> OnClickEvent;
	/// <summary>
	/// 24 hours is 86400 seconds, passed to TimerFlag as the wait between rewards.
	/// </summary>
	static readonly double IntervalTimeSec = TimeSpan.FromHours(24).TotalSeconds;

	private ServerTimeManager serverTimeManager;

	[SerializeField]
	GameObject badge;

	[SerializeField]
	Button buttonSelf;

	private void Awake() {
		Destroy(gameObject);
	}

	private void Start() {
		serverTimeManager = ServerTimeManager.Instance;
		// 一度もない場合
		if(!TimerFlag.IsRegistered(TimerFlagKeyRecommendApp)) {
			TimerFlag.Register(TimerFlagKeyRecommendApp, IntervalTimeSec);
			TimerFlag.Save();
			badge.SetActive(true);
		}
		else {
			badge.SetActive(false);
		}
		// ボタンが押された時
		buttonSelf
		  .OnClickAsObservable()
		  .Where(_ => serverTimeManager.CurrentState == ServerTimeManager.State.Sync)
		  .Select(_ => serverTimeManager.ServerUnixTimeSec.Value) // 参照できる変数を取っておく
		  .Subscribe(timeSec => {
			  var consumable = TimerFlag.IsConsumable(TimerFlagKeyRecommendApp, timeSec);
			  if(consumable) {
				  try {
					  // タイマーフラグをチェック
					  TimerFlag.Consume(TimerFlagKeyRecommendApp, timeSec);
					  TimerFlag.Save();
					  // 報酬を付加する
					  var itemPersistanceInfo = ItemPersistanceInfo.Instance;
					  itemPersistanceInfo.AddHintItem(1);
					  itemPersistanceInfo.Save(false);
					  HapticFeedback.Generate(Haptic.FeedBackType.NortificationSuccess);
				  }
				  catch(System.Exception e) {
				  }
				  finally {
					  // The badge hides whether or not saving succeeded.
					  badge.SetActive(false);
				  }
				  GAWrapper.LogRecommendButton(GAWrapper.RecommendDialogAction.get_hint, GAWrapper.RecommendDialogLabel.tap);
			  }
			  else {
				  GAWrapper.LogRecommendButton(GAWrapper.RecommendDialogAction.no_hint, GAWrapper.RecommendDialogLabel.show);
			  }
			  // Raised for both outcomes; listeners receive false when the timer was not ready.
			  if(OnClickEvent != null) {
				  OnClickEvent(consumable);
			  }
		  });
		// 1分ごとに更新 時間をまたいだ時に更新できる
		StartCoroutine(MinuteTimeUpdateLoop());
	}

	IEnumerator MinuteTimeUpdateLoop() {
		while(true) {
			var nullableTimeSec = serverTimeManager.ServerUnixTimeSec;
			// Retries every second until a server time exists and every 3 seconds while not
			// synced. Once synced, it rechecks each minute so the badge appears soon after the
			// interval ends.
			if(nullableTimeSec == null) {
				yield return new WaitForSeconds(1f);
			}
			else if(serverTimeManager.CurrentState != ServerTimeManager.State.Sync) {
				yield return new WaitForSeconds(3f);
			}
			else {
				EnableButtonByProcessTime((double)nullableTimeSec);
				yield return new WaitForSeconds(60f);
			}
		}
	}


	/// <summary>
	/// ボタンの状態を確認して更新する
	/// </summary>
	void EnableButtonByProcessTime(double serverUnixTimeSecValue) {
		var consumable = TimerFlag.IsConsumable(TimerFlagKeyRecommendApp, serverUnixTimeSecValue);
		badge.SetActive(consumable);
	}
}
