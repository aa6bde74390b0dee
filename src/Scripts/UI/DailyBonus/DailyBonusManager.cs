/*
 * Decides when the daily bonus can be claimed, using the time from the Date header of an HTTP
 * response rather than the device clock. Awake loads the last checkout time. Zero counts as first
 * boot and enables the bonus at once; otherwise a sync coroutine retries every three seconds until
 * it gets a time. A successful sync sets the remaining wait to the interval minus the time since
 * checkout, and FixedUpdate counts that wait and the server time forward until the bonus is
 * enabled. CheckOutBonus records a new checkout time, syncing first when no server time is known.
 * The interval comes from RemoteSettings with a persisted fallback.
 */
using System;
using System.Collections;
using System.Globalization;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// デイリーボーナスの管理クラス
/// </summary>
public class DailyBonusManager : MonoBehaviour
{
    /// <summary>
    /// None means there is no usable server time yet (a sync failed or a checkout sync is pending),
    /// Wait means counting down, and EnableBonus means the bonus can be claimed.
    /// </summary>
    public enum State
    {
        None,
        EnableBonus,
        Wait,
    }

    private static readonly string HttpNTPServerUrl = "https://storage.example/1line/servertime";

    /// <summary>
    /// データ保存に使用するキー
    /// </summary>
    private static readonly string SaveKeyLastDailyBonusTime = "1line.dailybonus.lastDailyBonusTime";
    private static readonly string SaveKeyIsSyncing = "1line.dailybonus.isSyncing";

    // 初期値
    private static readonly int DefaultIntervalSecTimeToEnableBonus = 86400;
    private static readonly string RemoteSettingKeyIntervalTime = "SecTimeToEnableBonus";
    public static readonly string SaveKeyIntervalTime = "1line.dailybonus.SecTimeToEnableBonus";

    // チェックアウト時刻からボーナスを受け取れるようになるまでの時間
    private int intervalSecTimeToEnableBonus = DefaultIntervalSecTimeToEnableBonus;

    /// <summary>
    /// One cached three-second wait is reused for every retry in SyncServerTimeSec.
    /// </summary>
    private readonly WaitForSeconds WaitForRetrySeconds = new WaitForSeconds(3);

    private State currentState;
    private State lastFrameState;

    // nullのときはまだ同期エラー中
    private double? secTimeUntilNextLoginBonus;

    // 現在のサーバー時刻 nullのときはまだ同期エラー中
    private double? serverTimeSec;

    // ローカルに保存されているクライアント時間
    private double persistenceClientTimeSec;

    private Coroutine syncCoroutine;

    // 時間が更新されたイベント
    public Action<double?> OnUpdateTime;
    // 状態が更新されたイベント
    public Action<State> OnUpdateState;

    /// <summary>
    /// インスタンスを取得する
    /// </summary>
    public static DailyBonusManager Instance
    {
        get; private set;
    }

    public State CurrentState
    {
        get
        {
            return currentState;
        }

        set
        {
            currentState = value;

            // Fires only on a real change. lastFrameState advances only while a listener is
            // attached, so the first set after subscribing can report a state already held.
            if (OnUpdateState != null && lastFrameState != currentState)
            {
                OnUpdateState(value);
                lastFrameState = currentState;
            }
        }
    }

    public double? SecTimeUntilNextLoginBonus
    {
        get
        {
            return secTimeUntilNextLoginBonus;
        }

        set
        {
            secTimeUntilNextLoginBonus = value;
            // Fires on every set, including each FixedUpdate tick and the null that ends a
            // countdown.
            if (OnUpdateTime != null)
            {
                OnUpdateTime(secTimeUntilNextLoginBonus);
            }
        }
    }

    void Awake()
    {
        Instance = this;

        persistenceClientTimeSec = PlayerPrefHelper.GetDouble(SaveKeyLastDailyBonusTime);

        //一度もチェックアウトしたことが無ければ初回起動
        if (IsFirstBoot())
        {
            CurrentState = State.EnableBonus;
        }
        else
        {
            StartSyncTime();
        }
    }

    void Start()
    {
        RemoteSettings.Updated += InitOrRemoteSettingsUpdated;
        InitOrRemoteSettingsUpdated();
    }

    void OnDestroy()
    {
        RemoteSettings.Updated -= InitOrRemoteSettingsUpdated;
    }

    private void InitOrRemoteSettingsUpdated()
    {
        // A remote value of 0 is ignored and the stored interval is kept. Otherwise the remote
        // value, or the 86400 default when the key is absent, is stored and then read back.
        int remoteIntervalValue = RemoteSettings.GetInt(RemoteSettingKeyIntervalTime, DefaultIntervalSecTimeToEnableBonus);
        if (remoteIntervalValue != 0)
        {
            PlayerPrefs.SetInt(SaveKeyIntervalTime, remoteIntervalValue);
        }
        intervalSecTimeToEnableBonus = PlayerPrefs.GetInt(SaveKeyIntervalTime, DefaultIntervalSecTimeToEnableBonus);
    }

    void FixedUpdate()
    {
        // サーバー時刻・ボーナス受領までの残り時間を更新する
        if (serverTimeSec != null)
        {
            serverTimeSec = serverTimeSec + Time.fixedDeltaTime;
        }

        if (SecTimeUntilNextLoginBonus != null)
        {
            SecTimeUntilNextLoginBonus = SecTimeUntilNextLoginBonus - Time.fixedDeltaTime;
            // Reaching zero enables the bonus, and setting null stops further counting until the
            // next sync or checkout.
            if (SecTimeUntilNextLoginBonus <= 0)
            {
                CurrentState = State.EnableBonus;
                SecTimeUntilNextLoginBonus = null;
            }
        }
    }

    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            StopSyncTime();
        }
        else
        {
            //  アプリ起動時
            SecTimeUntilNextLoginBonus = null;
            // Time spent in the background was not counted, so both values are cleared, freezing
            // the countdown until the new sync returns.
            serverTimeSec = null;
            StartSyncTime();

            //  アプリの起動中にチェックアウトした場合は他の動作は行わず同期する
            if (PlayerPrefHelper.GetBool(SaveKeyIsSyncing))
            {
                // A checkout made without server time has not been recorded yet, and this extra
                // sync records it. It is not stored in syncCoroutine, so StopSyncTime does not
                // stop it.
                CurrentState = DailyBonusManager.State.None;
                StartCoroutine(SyncServerTimeSec(
                    SyncAtCheckout,
                    () =>
                    {
                    }));
            }
        }
    }

    private void StartSyncTime()
    {
        StopSyncTime();
        syncCoroutine = StartCoroutine(SyncServerTimeSec(OnSyncSuccess, OnSyncFail));
    }

    private void StopSyncTime()
    {
        if (syncCoroutine != null)
        {
            StopCoroutine(syncCoroutine);
            syncCoroutine = null;
        }
    }

    private void OnSyncSuccess(double timeSec)
    {
        serverTimeSec = timeSec;
        var elapsedTimeSec = timeSec - persistenceClientTimeSec;
        // Example: an interval of 86400, a checkout at 1000 and a sync at 50000 give 49000 seconds
        // elapsed and 37400 seconds left, so the state becomes Wait.
        SecTimeUntilNextLoginBonus = intervalSecTimeToEnableBonus - elapsedTimeSec;

        if (SecTimeUntilNextLoginBonus > 0)
        {
            CurrentState = State.Wait;
        }
        else
        {
            CurrentState = State.EnableBonus;
        }
    }

    private void OnSyncFail()
    {
        // On first boot a failed sync keeps the EnableBonus state set in Awake.
        if (IsFirstBoot())
        {
            return;
        }
        else
        {
            CurrentState = State.None;
        }
    }

    private IEnumerator SyncServerTimeSec(Action<double> onSuccess, Action onFail)
    {
        while (true)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                onFail();
                yield return WaitForRetrySeconds;

                continue;
            }

            string dateHeader = string.Empty;

            // The using declaration disposes the request at the end of each loop pass, including
            // passes left by continue.
            using var request = UnityWebRequest.Get(HttpNTPServerUrl);
            yield return request.Send();

            if (!request.isError && request.responseCode == 200)
            {
                dateHeader = request.GetResponseHeader("DATE");
            }
            else
            {
                onFail();
                yield return WaitForRetrySeconds;

                continue;
            }

            if (string.IsNullOrEmpty(dateHeader))
            {
                onFail();
                yield return WaitForRetrySeconds;

                continue;
            }

            // パース
            DateTime parseDatetime;
            // Invariant culture and AdjustToUniversal keep the parse independent of the device's
            // locale and time zone.
            var parseSuccess = DateTime.TryParse(dateHeader,
                CultureInfo.InvariantCulture,
                DateTimeStyles.AdjustToUniversal,
                out parseDatetime);
            if (!parseSuccess)
            {
                onFail();
                yield return WaitForRetrySeconds;

                continue;
            }

            serverTimeSec = parseDatetime.ToUnixTimeSec();
            onSuccess(serverTimeSec.Value);

            break;
        }
    }

    public void CheckOutBonus()
    {
        if (serverTimeSec != null)
        {
            PersistenceCheckoutTimeSec(serverTimeSec.Value);

            SecTimeUntilNextLoginBonus = intervalSecTimeToEnableBonus;
            CurrentState = State.Wait;
        }
        else
        {
            // Persisted so that a resume before this sync finishes starts another checkout sync.
            PlayerPrefHelper.SetBool(SaveKeyIsSyncing, true);

            StartCoroutine(SyncServerTimeSec(
                SyncAtCheckout,
                () =>
                {
                }));

            // The countdown starts from the full interval at once, before the checkout time is
            // recorded.
            SecTimeUntilNextLoginBonus = intervalSecTimeToEnableBonus;
            CurrentState = State.Wait;
        }
    }

    private void SyncAtCheckout(double timeSec)
    {
        serverTimeSec = timeSec;
        PersistenceCheckoutTimeSec(serverTimeSec.Value);

        PlayerPrefHelper.SetBool(SaveKeyIsSyncing, false);

        CurrentState = State.Wait;
    }

    //チェックアウト時刻を保存
    private void PersistenceCheckoutTimeSec(double timeSec)
    {
        PlayerPrefHelper.SetDouble(SaveKeyLastDailyBonusTime, timeSec);
        // Saved at once so the checkout time is on disk even if the app ends before PlayerPrefs
        // would otherwise save.
        PlayerPrefs.Save();
        //読み出して保存して
        persistenceClientTimeSec = timeSec;
    }

    private bool IsFirstBoot()
    {
        // A stored checkout time of 0 means the bonus has never been checked out.
        return persistenceClientTimeSec == 0;
    }
}
