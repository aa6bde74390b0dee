/*
 * Reads device identifiers through Unity's Java bridge, starting from UnityPlayer's current
 * activity. It gets the Settings.Secure android_id through the content resolver and the device ID
 * through the phone telephony service.
 */
using UnityEngine;

public static class IDHelperAndroid {

	/// <summary>
	/// These calls only work when running on Android, where these Java classes exist.
	/// </summary>
	public static string AndroidId() {
		AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject contentResolver = currentActivity.Call<AndroidJavaObject>("getContentResolver");
		AndroidJavaClass secure = new AndroidJavaClass("android.provider.Settings$Secure");
		string androidId = secure.CallStatic<string>("getString", contentResolver, "android_id");
		return androidId;
	}

	public static string IMEI() {
		AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject telephonyManager = currentActivity.Call<AndroidJavaObject>("getSystemService", "phone");
		string imei = telephonyManager.Call<string>("getDeviceId");
		return imei;
	}
}
