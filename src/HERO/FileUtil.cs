using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace HERO
{
	/// <summary>
	/// JSON ファイルの読み書き。isEncrypt が true なら 3DES(CBC/PKCS7) で暗号化して保存する
	/// </summary>
	public static class FileUtil
	{
		/// <summary>
		/// TripleDES takes a 16- or 24-byte key and an 8-byte IV. Changing either makes earlier
		/// saved files unreadable.
		/// </summary>
		private static readonly byte[] sKey = Encoding.ASCII.GetBytes("YOUR_24_CHAR_3DES_KEY___");
		private static readonly byte[] sIV = Encoding.ASCII.GetBytes("YOUR_IV_");

		public static bool Exists(string path)
		{
			return File.Exists(path);
		}

		/// <summary>
		/// ファイルが無い、または復号できない時は null
		/// </summary>
		public static char[] ReadFromJsonFileWith3DES(string path, bool isEncrypt)
		{
			if (!File.Exists(path))
			{
				return null;
			}

			try
			{
				byte[] bytes = File.ReadAllBytes(path);
				if (isEncrypt)
				{
					using (var des = CreateDES())
					using (var dec = des.CreateDecryptor())
					{
						bytes = dec.TransformFinalBlock(bytes, 0, bytes.Length);
					}
				}
				return Encoding.UTF8.GetChars(bytes);
			}
			catch (CryptographicException)
			{
				return null;
			}
			catch (IOException)
			{
				return null;
			}
		}

		public static void WriteToJsonFileWith3DES(char[] json, string path, bool isEncrypt)
		{
			WriteToJsonFileWith3DES(json, 0, json.Length, path, isEncrypt);
		}

		public static void WriteToJsonFileWith3DES(char[] json, int offset, int length, string path, bool isEncrypt)
		{
			// Offset and length count chars, not bytes.
			byte[] bytes = Encoding.UTF8.GetBytes(json, offset, length);
			if (isEncrypt)
			{
				using (var des = CreateDES())
				using (var enc = des.CreateEncryptor())
				{
					bytes = enc.TransformFinalBlock(bytes, 0, bytes.Length);
				}
			}

			string dir = Path.GetDirectoryName(path);
			// A bare file name gives an empty directory, so nothing is created for it.
			if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
			{
				Directory.CreateDirectory(dir);
			}
			// An existing file is overwritten whole.
			File.WriteAllBytes(path, bytes);
		}

		private static TripleDES CreateDES()
		{
			var des = TripleDES.Create();
			des.Mode = CipherMode.CBC;
			des.Padding = PaddingMode.PKCS7;
			des.Key = sKey;
			des.IV = sIV;
			return des;
		}
	}
}
