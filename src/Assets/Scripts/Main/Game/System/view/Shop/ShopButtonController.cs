/*
 * Grants one free hint from the shop button at most once per 36 hours, using its own TimerFlag
 * key. On first run, Start registers the timer with the badge shown. Clicks become rewards only
 * when the server clock is synced and the timer is consumable at that time. A coroutine keeps the
 * badge in step with the timer, checking once a minute.
 */
using System;
using System.Collections;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class ShopButtonController: MonoBehaviour {
    static readonly string TimerFlagKeyShopButton = "TimerFlagKey.ShopButton";
    /// <summary>
    /// 36 hours is 129600 seconds between rewards.
    /// </summary>
    static readonly double IntervalTimeSec = TimeSpan.FromHours(36).TotalSeconds;

    public event Action OnHintCountAdd;

    [SerializeField]
    Button button;
    [SerializeField]
    Image badge;

    private ServerTimeManager serverTimeManager;
    
    private void Start() {
        serverTimeManager = ServerTimeManager.Instance;
        if(!TimerFlag.IsRegistered(TimerFlagKeyShopButton)) {
            TimerFlag.Register(TimerFlagKeyShopButton, IntervalTimeSec);
            TimerFlag.Save();
            badge.SetActive(true);
        }
        else {
            badge.SetActive(false);
        }
        
        button
          .OnClickAsObservable()
          .Where(_ => serverTimeManager.CurrentState == ServerTimeManager.State.Sync)
          .Select(_ => serverTimeManager.ServerUnixTimeSec.Value) // 参照できる変数を取っておく
          .Where(timeSec => { // オファーを受け取れるかチェック
              return TimerFlag.IsConsumable(TimerFlagKeyShopButton, timeSec);
          })
          .Subscribe(timeSec => {
              try {
                  // Consume and both saves run before OnHintCountAdd, so listeners hear of a hint
                  // only after it is stored.
                  TimerFlag.Consume(TimerFlagKeyShopButton, timeSec);
                  TimerFlag.Save();
                  var itemPersistanceInfo = ItemPersistanceInfo.Instance;
                  itemPersistanceInfo.AddHintItem(1);
                  itemPersistanceInfo.Save(false);
                  if(OnHintCountAdd != null) {
                      OnHintCountAdd();
                  }
              }
              catch(Exception e) {
                  // A failure anywhere in the block is reported under one fixed tag, and the event
                  // is skipped.
                  GAWrapper.LogException("ShopButtonController#Save", false);
              }
              finally {
                  // Hidden even after a failure; the next poll shows it again if the timer is
                  // still consumable.
                  badge.SetActive(false);
              }
          });
        // 1分ごとに更新 時間をまたいだ時に更新できる
        StartCoroutine(MinuteTimeUpdateLoop());
    }

    IEnumerator MinuteTimeUpdateLoop() {
        while(true) {
            var nullableTimeSec = serverTimeManager.ServerUnixTimeSec;
            // Waits 3 seconds between checks until synced time exists, then checks once a minute.
            if(nullableTimeSec == null || serverTimeManager.CurrentState != ServerTimeManager.State.Sync) {
                yield return new WaitForSeconds(3f);
            }
            else {
                EnableButtonByProcessTime((double) nullableTimeSec);
                yield return new WaitForSeconds(60f);
            }
        }
    }


    /// <summary>
    /// ボタンの状態を確認して更新する
    /// </summary>
    void EnableButtonByProcessTime(double serverUnixTimeSecValue) {
        var consumable = TimerFlag.IsConsumable(TimerFlagKeyShopButton, serverUnixTimeSecValue);
        badge.SetActive(consumable);
    }
}
