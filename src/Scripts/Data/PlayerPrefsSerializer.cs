// Saves objects as JSON (JsonUtility) in PlayerPrefs; the Encrypt pair goes through CryptPlayerPrefs.
using UnityEngine;
using Belravio;

public static class PlayerPrefsSerializer
{
	/// <summary> the saved object, or default(T) when nothing is saved under the key </summary>
	public static T GetData<T> (string key)
	{
		return FromJson<T> (PlayerPrefs.GetString (key, string.Empty));
	}

	public static void SetData<T> (string key, T value)
	{
		PlayerPrefs.SetString (key, JsonUtility.ToJson (value));
	}

	/// <summary> the saved object, or default(T) when nothing is saved under the key </summary>
	public static T GetEncryptData<T> (string key)
	{
		return FromJson<T> (CryptPlayerPrefs.GetString (key, string.Empty));
	}

	public static void SetEncryptData<T> (string key, T value)
	{
		CryptPlayerPrefs.SetString (key, JsonUtility.ToJson (value));
	}

	/// <summary> writes PlayerPrefs to disk </summary>
	public static void Save ()
	{
		PlayerPrefs.Save ();
	}

	static T FromJson<T> (string json)
	{
		if (string.IsNullOrEmpty (json))
			return default (T);

		return JsonUtility.FromJson<T> (json);
	}
}
