/*
 * Keeps an estimate of the current Unix time in seconds, taken from the Date header of an HTTP
 * response and then advanced by the fixed timestep in each FixedUpdate. A coroutine retries the
 * request every three seconds while offline or on any error. It ends after one success, which sets
 * the state to Sync. Pausing the app stops the coroutine and clears the time, and resuming starts
 * a fresh sync.
 */
using System;
using System.Collections;
using System.Globalization;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// サーバーから時刻を持ってくる
/// </summary>
public class ServerTimeManager : MonoBehaviour
{
    private static readonly string HttpNTPServerUrl = "https://time.example/1line/servertime";
    /// <summary>
    /// One instance is reused for every retry wait.
    /// </summary>
    private readonly WaitForSeconds WaitForRetrySeconds = new WaitForSeconds(3f);

    public enum State
    {
        None,
        NeverSync,
        Sync,       // オンライン版同期済み
    }
    private State currentState;
    private Coroutine syncCoroutine;

    public static ServerTimeManager Instance { get; private set; }
    
    /// <summary>
    /// 現時刻(秒) : オフライン時はNULL
    /// </summary>
    public double? ServerUnixTimeSec { get; private set; }

    public State CurrentState
    {
        get { return currentState; }
        // Every assignment, even of the same value, invokes OnStateUpdate.
        private set
        {
            currentState = value;
            if (OnStateUpdate != null)
            {
                OnStateUpdate();
            }
        }
    }

    public Action OnStateUpdate;

    void Awake()
    {
        Instance = this;
        CurrentState = State.NeverSync;
    }

    void Start()
    {
        StartSyncTime();
    }

    private void FixedUpdate()
    {
        // Null means not synced yet or paused, so nothing advances. With a 0.02 s step, for
        // example, fifty fixed updates add one second.
        if (ServerUnixTimeSec.HasValue)
        {
            // サーバー秒 += 1 fix frame
            ServerUnixTimeSec += Time.fixedDeltaTime;
        }
    }

    //----------- コルーチン -------------//
    private void StartSyncTime()
    {
        // Stopping first keeps only one sync coroutine running.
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
    //----------- コルーチン ここまで -------------//

    //----------- コールバック -------------//
    IEnumerator SyncServerTimeSec(Action<double> onSuccess, Action onFail)
    {
        while (true)
        {
            // With no network, the request is skipped and the loop waits before retrying.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                onFail();

                yield return WaitForRetrySeconds;
                continue;
            }

            using var request = UnityWebRequest.Get(HttpNTPServerUrl);
            yield return request.Send();

            string dateHeader;
            // Only an error-free 200 response is read for the header.
            if (request.isError == false && request.responseCode == 200)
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

            DateTime parseDatetime;

            // The invariant culture parses the header's fixed English format, and
            // AdjustToUniversal gives a UTC time before the conversion to Unix seconds.
            var parseSuccess = DateTime.TryParse(
                dateHeader,
                CultureInfo.InvariantCulture,
                DateTimeStyles.AdjustToUniversal,
                out parseDatetime
            );

            if (!parseSuccess)
            {
                onFail();

                yield return WaitForRetrySeconds;
                continue;
            }

            ServerUnixTimeSec = parseDatetime.ToUnixTimeSec();
            onSuccess(ServerUnixTimeSec.Value);
            
            // The loop ends after the first success; from here on, FixedUpdate keeps the value
            // moving.
            yield break;
        }
    }

    private void OnSyncSuccess(double timeSec)
    {
        ServerUnixTimeSec = timeSec;
        CurrentState = State.Sync;
    }

    private void OnSyncFail()
    {
    }

    private void OnApplicationPause(bool pause)
    {
        // Clearing the value stops FixedUpdate from counting time spent paused; CurrentState is
        // left unchanged.
        if (pause)
        {
            StopSyncTime();
            ServerUnixTimeSec = null;
        }
        else
        {
            StartSyncTime();
        }
    }
}
