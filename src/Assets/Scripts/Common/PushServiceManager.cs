/*
 * Starts the OneSignal push SDK with the app ID when the component starts, and routes tapped
 * notifications to HandleNotificationOpened.
 */
using UnityEngine;

/// <summary>
/// プッシュ通知系の独自クラス
/// </summary>
public class PushServiceManager : MonoBehaviour
{
    private static readonly string OneSignalAppId = "YOUR_ONESIGNAL_APP_ID";


    void Start()
    {
            // OneSignal Init
        OneSignal.StartInit(OneSignalAppId)
            .HandleNotificationOpened(HandleNotificationOpened)
            .EndInit();
    }


    /// <summary>
    /// Because of the Conditional attribute, calls to this method are omitted unless
    /// DEVELOPMENT_BUILD is defined.
    /// </summary>
    [System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
    private static void SetLog()
    {
        // 開発時だけログを詳しく吐き出す
        OneSignal.SetLogLevel(OneSignal.LOG_LEVEL.DEBUG, OneSignal.LOG_LEVEL.NONE);
    }

    // 通知タップ時の挙動用
    private void HandleNotificationOpened(OSNotificationOpenedResult result)
    {
    }
}
