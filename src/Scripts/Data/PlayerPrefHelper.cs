// PlayerPrefs for the types it lacks: bool (as an int 0/1) and double (as a round-trip string).
using System.Globalization;
using UnityEngine;

public static class PlayerPrefHelper
{
	public static bool GetBool (string key, bool defaultValue = false)
	{
		// Any stored int other than 1, such as 2, reads as false.
		return PlayerPrefs.GetInt (key, defaultValue ? 1 : 0) == 1;
	}

	public static void SetBool (string key, bool value)
	{
		PlayerPrefs.SetInt (key, value ? 1 : 0);
	}

	public static double GetDouble (string key, double defaultValue = 0)
	{
		double value;
		var text = PlayerPrefs.GetString (key, string.Empty);
		// A missing key or unparsable text gives defaultValue; invariant culture reads "1.5" the
		// same whatever the device locale.
		return double.TryParse (text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
	}

	public static void SetDouble (string key, double value)
	{
		// "R" keeps enough digits for GetDouble to read back the same value.
		PlayerPrefs.SetString (key, value.ToString ("R", CultureInfo.InvariantCulture));
	}
}
