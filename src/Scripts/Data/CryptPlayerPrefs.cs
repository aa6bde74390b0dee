using System;
using System.Text;
using UnityEngine;

namespace Belravio
{
	/// <summary>
	/// 
	/// PlayerPrefsの暗号化クラス
	/// [Usage]
	/// Set(キー,値);
	/// Get(キー);
	/// </summary>
	public static class CryptPlayerPrefs
	{
		/// <summary>
		/// 暗号化に使うキー・IV(初期化ベクトル)は任意の文字列32バイト,16バイトとすること
		/// </summary>
		private const string CryptKey = "YOUR_32_BYTE_AES_KEY_PLACEHOLDER";
		/// <summary>
		/// Every call passes this same key and IV. Entries are found again only while
		/// GetEncryptBase64Key turns a name into the same PlayerPrefs key, so changing either value
		/// leaves existing entries unreachable.
		/// </summary>
		private const string CryptIV = "IV_PLACEHOLDER16";

		public static void SetString(string key,string value)
		{
			// 暗号化
			byte[] encryptedBytes = AesCryptography.Encrypt(Encoding.UTF8.GetBytes(value), CryptKey, CryptIV);

			// byte型配列 => 文字列(BASE64)に変換
			string encryptedBase64 = Convert.ToBase64String(encryptedBytes);
			// Set
			PlayerPrefs.SetString(GetEncryptBase64Key(key), encryptedBase64);
		}

		public static string GetString(string key, string defaultValue = "")
		{
			var encryptedBase64 = PlayerPrefs.GetString(GetEncryptBase64Key(key), defaultValue);
			// A missing key returns defaultValue. A stored value that happens to equal
			// defaultValue is also returned without decrypting.
			if( encryptedBase64 == defaultValue ) return defaultValue;

			// 文字列(BASE64) => byte型配列に変換
			byte[] encryptedBytes = Convert.FromBase64String(encryptedBase64);

			// 復号化
			byte[] raw = AesCryptography.Decrypt(encryptedBytes, CryptKey, CryptIV);
			// byteの配列から文字列に戻す際にパディングが含まれる時があるので取る
			return Encoding.UTF8.GetString(raw).TrimEnd('\0');
		}

		public static void SetInt(string key, int value)
		{
			// 暗号化
			byte[] encryptedBytes = AesCryptography.Encrypt(BitConverter.GetBytes(value), CryptKey, CryptIV);

			// byte型配列 => 文字列(BASE64)に変換
			string encryptedBase64 = Convert.ToBase64String(encryptedBytes);
			// Set
			PlayerPrefs.SetString(GetEncryptBase64Key(key), encryptedBase64);
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			var encryptedBase64 = PlayerPrefs.GetString(GetEncryptBase64Key(key));
			// Unlike GetString, only a missing (empty) entry returns the default.
			if( string.Empty == encryptedBase64 ) return defaultValue;

			// 文字列(BASE64) => byte型配列に変換
			byte[] encryptedBytes = Convert.FromBase64String(encryptedBase64);

			// 復号化
			byte[] raw = AesCryptography.Decrypt(encryptedBytes, CryptKey, CryptIV);
			// Reads the first 4 decrypted bytes. Any padding bytes after them are ignored.
			return BitConverter.ToInt32(raw, 0);
		}

		/// <summary>
		/// Sets the float value using the encryption.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		public static void SetFloat(string key, float value) {
			// 暗号化
			byte[] encryptedBytes = AesCryptography.Encrypt
				( BitConverter.GetBytes(value), CryptKey, CryptIV);
			
			// byte型配列 => 文字列(BASE64)に変換
			string encryptedBase64 = Convert.ToBase64String(encryptedBytes);
			
			// Set
			PlayerPrefs.SetString(GetEncryptBase64Key(key)	// キーの暗号化
			                      , encryptedBase64);
		}

		/// <summary>
		/// Gets the float value using the encryption.
		/// </summary>
		/// <returns>The float value.</returns>
		/// <param name="key">Key.</param>
		public static float GetFloat(string key, float defaultValue = 0.0f) {
			var encryptedBase64 = PlayerPrefs.GetString(GetEncryptBase64Key(key));
			if(string.Empty == encryptedBase64) return defaultValue;
			
			// 文字列(BASE64) => byte型配列に変換
			byte[] encryptedBytes = Convert.FromBase64String(encryptedBase64);
			
			// 復号化
			byte[] raw = AesCryptography.Decrypt(encryptedBytes, CryptKey, CryptIV);
			return BitConverter.ToSingle(raw, 0);
		}

		/// <summary>
		/// Sets the bool value using the encryption.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		public static void SetBool(string key, bool value) {
			// Stored as an int, so GetBool reads it back through GetInt.
			int intValue = value ? 1 : 0;
			SetInt(key, intValue);
		}

		/// <summary>
		/// Gets the bool value using the encryption.
		/// </summary>
		/// <returns>The bool value.</returns>
		/// <param name="key">Key.</param>
		public static bool GetBool(string key, bool defaultValue = false) {
			var intValue = GetInt(key, defaultValue ? 1 : 0);
			// Only a stored 1 counts as true.
			return (intValue == 1);
		}

		/// <summary>
		/// Sets the int array.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		public static void SetIntArray(string key, int[] value) {
			// Element 0 holds the length so the reader can drop padding. For example, {7, 9}
			// becomes {2, 7, 9}, which is 12 bytes before encryption.
			var paddedValue = new int[value.Length + 1];
			System.Array.Copy(value, 0, paddedValue, 1, value.Length);
			paddedValue[0] = value.Length;
			// 4 bytes per int. BlockCopy copies raw memory, so the byte order is the platform's.
			byte[] intBytes = new byte[paddedValue.Length * 4];
			System.Buffer.BlockCopy(paddedValue, 0, intBytes, 0, intBytes.Length);
			
			// 暗号化
			byte[] encryptedBytes = AesCryptography.Encrypt(intBytes,CryptKey,CryptIV);
			
			// byte型配列 => 文字列(BASE64)に変換
			string encryptedBase64 = System.Convert.ToBase64String(encryptedBytes);
			
			// Set
			PlayerPrefs.SetString(
				GetEncryptBase64Key(key),	// キーの暗号化
				encryptedBase64					//int配列をbyteに変換し、それを暗号化し、それをBASE64に変換した後のデータ
			);
		}

		/// <summary>
		/// Gets the int array.
		/// </summary>
		/// <returns>The int array.</returns>
		/// <param name="key">Key.</param>
		public static int[] GetIntArray(string key, int defaultSize=0 ,int defaultValue =0) {
			var encryptedBase64 = PlayerPrefs.GetString(GetEncryptBase64Key(key));
			// A missing entry yields defaultSize copies of defaultValue, never null.
			if(string.Empty == encryptedBase64) {
				var tmpArray = new int[defaultSize];
				for(int i = 0; i < tmpArray.Length; i++) {
					tmpArray[i] = defaultValue;
				}
				return tmpArray;
			}
			
			// 文字列(BASE64) => byte型配列に変換
			byte[] encryptedBytes = System.Convert.FromBase64String(encryptedBase64);
			
			// 復号化
			byte[] raw = AesCryptography.Decrypt(encryptedBytes,CryptKey,CryptIV);
			
			// Decrypted data can be longer than what was written, so this may hold trailing words.
			// Leftover bytes short of 4 are dropped.
			int[] intArray = new int[raw.Length/4];
			int index=0;
			for(int i=0;i<intArray.Length;i++)
			{
				byte[] bytes = new byte[4];
				for(int j=0;j<4;j++)
				{
					bytes[j] = raw[index+j];
				}	
				index += 4;
				intArray[i] = System.BitConverter.ToInt32(bytes, 0);
			}
			
			// The stored length, not raw.Length, decides the result size.
			int length = intArray[0];
			int[] returnArray = new int[length];
			System.Array.Copy(intArray,1,returnArray,0,returnArray.Length);
			
			return returnArray;
		}

		/// <summary>
		/// Sets the float array.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		public static void SetFloatArray(string key, float[] value) {
			var paddedValue = new float[value.Length + 1];
			System.Array.Copy(value, 0, paddedValue, 1, value.Length);
			// The length is stored as a float, so counts stay exact only up to 16,777,216.
			paddedValue[0] = value.Length;
			byte[] floatBytes = new byte[paddedValue.Length * 4];
			System.Buffer.BlockCopy(paddedValue, 0, floatBytes, 0, floatBytes.Length);
			
			// 暗号化
			byte[] encryptedBytes = AesCryptography.Encrypt(floatBytes,CryptKey,CryptIV);
			
			// byte型配列 => 文字列(BASE64)に変換
			string encryptedBase64 = System.Convert.ToBase64String(encryptedBytes);
			
			// Set
			PlayerPrefs.SetString(
				GetEncryptBase64Key(key),	// キーの暗号化
				encryptedBase64					//float配列をbyteに変換し、それを暗号化し、それをBASE64に変換した後のデータ
				);
		}
		
		/// <summary>
		/// Gets the float array.
		/// </summary>
		/// <returns>The float array.</returns>
		/// <param name="key">Key.</param>
		public static float[] GetFloatArray(string key, int defaultSize=0 ,float defaultValue =0f) {
			var encryptedBase64 = PlayerPrefs.GetString(GetEncryptBase64Key(key));
			if(string.Empty == encryptedBase64) {
				var tmpArray = new float[defaultSize];
				for(int i = 0; i < tmpArray.Length; i++) {
					tmpArray[i] = defaultValue;
				}
				return tmpArray;
			}
			
			// 文字列(BASE64) => byte型配列に変換
			byte[] encryptedBytes = System.Convert.FromBase64String(encryptedBase64);
			
			// 復号化
			byte[] raw = AesCryptography.Decrypt(encryptedBytes,CryptKey,CryptIV);

			float[] floatArray = new float[raw.Length/4];
			int index=0;
			for(int i=0; i<floatArray.Length; i++)
			{
				byte[] bytes = new byte[4];
				for(int j=0; j<4; j++)
				{
					bytes[j] = raw[index+j];
				}	
				index += 4;
				floatArray[i] = System.BitConverter.ToSingle(bytes, 0);
			}
			
			// Cast back from float to get the element count written by SetFloatArray.
			int length = (int)floatArray[0];
			float[] returnArray = new float[length];
			System.Array.Copy(floatArray,1,returnArray,0,returnArray.Length);
			
			return returnArray;
		}

		/// <summary>
		/// Sets the bool array.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		public static void SetBoolArray(string key, bool[] value) {
			// Int配列に変換
			int[] intArray = new int[value.Length];
			for(int i = 0; i < intArray.Length; i++) {
				// true is 1 and false is 0, matching the rule in GetBoolArray that only 1 is true.
				intArray[i] = value[i] ? 1 : 0;
			}
			
			// Intの配列で保存する
			SetIntArray(key, intArray);
		}

		/// <summary>
		/// Gets the bool array.
		/// </summary>
		/// <returns>The bool array.</returns>
		/// <param name="key">Key.</param>
		public static bool[] GetBoolArray(string key, int defaultSize=0,bool defaultValue = false) {
			// Int配列として取得
			int[] intArray = GetIntArray(key, defaultSize,(defaultValue ? 1 : 0));
			
			// Bool配列に変換して返す
			bool[] returnArray = new bool[intArray.Length];
			for(int i = 0; i < intArray.Length; i++) {
				returnArray[i] = (intArray[i] == 1);
			}
			return returnArray;
		}

		/// <summary>
		/// 暗号化したキー名から、カプセル化した値を取得
		/// 暗号化したキー名はデコードを恐らくできないため、一度BASE64に変換する
		/// </summary>
		private static string GetEncryptBase64Key(string key)
		{
			// キーを暗号化し、BASE64に変換
			byte[] keyByte = AesCryptography.Encrypt( Encoding.UTF8.GetBytes(key), CryptKey, CryptIV );
			// Base64 keeps the encrypted name usable as a PlayerPrefs key string.
			string encryptedKey = Convert.ToBase64String(keyByte);
			return encryptedKey;
		}

		public static void DeleteKey(string key)
		{
			// Removes by the encrypted name, so the plain key passed here must match the one used
			// when setting.
			PlayerPrefs.DeleteKey(GetEncryptBase64Key(key));
		}
	}
}
