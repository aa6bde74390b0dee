/*
 * Encrypts and decrypts byte arrays with Rijndael in CBC mode, using 128-bit blocks, a 256-bit key
 * and ANSI X.923 padding. The string overloads turn the key and IV into fixed-length byte arrays
 * through GetByteToken and then call the byte-array overloads. Both directions set identical
 * parameters, which decryption needs to succeed.
 */
using UnityEngine;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
namespace Belravio
{
	public static class AesCryptography
	{
		//ブロック長(128固定)
		private const int BlockSize = 128;
		//鍵長(128 or 192 or 256)
		private const int KeySize = 256;

		#region 公開メソッド
		/// <summary>
		/// 暗号化
		/// </summary>
		/// <returns>暗号化された値</returns>
		/// <param name="src">ソース</param>
		/// <param name="key">共有鍵</param>
		/// <param name="IV">IV</param>
		public static byte[] Encrypt(byte[] src, string key, string IV)
		{
			//16進数文字列から16進数値(byte)に変換する
			var keyToken = GetByteToken(key, KeySize);
			// GetByteToken takes the UTF-8 bytes of the string rather than parsing hex, so the key
			// becomes 32 bytes and the IV 16.
			var IVToken = GetByteToken(IV, BlockSize);
			return Encrypt (src, keyToken, IVToken);
		}
		/// <summary>
		/// Disposing the CryptoStream before reading the MemoryStream writes the final padded
		/// block. The output length is the input rounded up to the next multiple of 16, plus a
		/// whole block when the input is already a multiple: 20 bytes give 32, and 16 bytes also
		/// give 32.
		/// </summary>
		public static byte[] Encrypt(byte[] src, byte[] key, byte[] IV)
		{
			//RjindalのCSPオブジェクト
			using (var rijndael = new RijndaelManaged())
			{
				//パディングモードをANSI X.923に設定
				// 暗号利用モードをCBCに設定
				rijndael.Mode = CipherMode.CBC;
				rijndael.BlockSize = BlockSize;
				rijndael.KeySize = KeySize;
				rijndael.Padding = PaddingMode.ANSIX923;

				//Rijndaelオブジェクト作りにキーとIVが必要
				//このバックを暗号化する
				ICryptoTransform encrypt = rijndael.CreateEncryptor(key, IV);
				//メモリストリームを作成
				using (var mStream = new MemoryStream())
				{
					//暗号化ストリームを作成
					using (
						CryptoStream cryptStream = new CryptoStream(
							mStream, encrypt, CryptoStreamMode.Write))
					{
						//暗号化ストリームへ書き込む
						cryptStream.Write(src, 0, src.Length);
					}
					//暗号化できたら、byte配列に変換する
					return mStream.ToArray();
				}
			}
		}

		/// <summary>
		/// 復号
		/// </summary>
		/// <returns>復号された値</returns>
		/// <param name="src">ソース</param>
		/// <param name="key">共有鍵</param>
		/// <param name="IV">IV</param>
		public static byte[] Decrypt(byte[] src, string key, string IV)
		{
			//16進数文字列から16進数値(byte)に変換する
			var keyToken = GetByteToken(key, KeySize);
			var IVToken = GetByteToken(IV, BlockSize);
			return Decrypt (src, keyToken, IVToken);
		}
		//Rijindal複合を行うメソッド
		//sourceには複合化する文字列、keyには鍵、IVは初期ベクトルを指定する。
		public static byte[] Decrypt(byte[] src, byte[] key, byte[] IV)
		{
			//Rijndael暗号オブジェクトを作成
			using (var rijndael = new RijndaelManaged())
			{
				//取り出す時にModeとPaddingが同じでないと複合できないです
				rijndael.Mode = CipherMode.CBC;
				rijndael.BlockSize = BlockSize;
				rijndael.KeySize = KeySize;
				rijndael.Padding = PaddingMode.ANSIX923;
				ICryptoTransform Decrypt = rijndael.CreateDecryptor(key, IV);

				//ストリームを作成
				byte[] temp = new byte[src.Length];
				const int startPos = 0;
				using (var mStream = new MemoryStream(src))
				{
					using (var cStream =
						new CryptoStream(
							mStream,
							Decrypt,
							CryptoStreamMode.Read))
					{
						var length = 0;
						int read;
						while ((read = cStream.Read(temp, startPos + length, temp.Length - length)) > 0)
						{
							length += read;
						}
						Array.Resize(ref temp, length);
					}
				}
				return temp;
			}
		}

		/// <summary>
		/// トークン文字列からビットの長さごとのbyte[]を取得する
		/// 引数の文字列が対象ビットを超えていた場合は切り捨て
		/// 対象ビットに満たなかった場合は[0]でパディング
		/// </summary>
		/// <returns>The byto token.</returns>
		/// <param name="token">Token.</param>
		/// <param name="bitSize">Bit size.</param>
		public static byte[] GetByteToken(string token, int bitSize)
		{
			// The bit size becomes a byte count, so 256 gives 32. For example, "abc" with 128
			// yields 16 bytes: the three character bytes, then 13 zeros. A string whose encoding
			// is exactly the target length comes back as the encoded array itself.
			var size = bitSize / 8;
			//UTF8エンコードで文字列をバイト列に変換
			var bytes = Encoding.UTF8.GetBytes(token);

			if (bytes.Length > size)
			{ //長さ超過
				var resizeBytes = new byte[size];
				Array.Copy(bytes, resizeBytes, size);
				return resizeBytes;
			}

			if (bytes.Length < size)
			{ //長さ不足
				var resizeBytes = new byte[size];
				for (int i = 0; i < size; i++)
				{
					if (i < bytes.Length)
					{
						resizeBytes[i] = bytes[i];
					}

					else
					{
						resizeBytes[i] = 0;
					}
				}
				return resizeBytes;
			}

			return bytes;
		}
		#endregion

	}
}
