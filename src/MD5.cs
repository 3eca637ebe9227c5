using System.Text;
using System.Security.Cryptography;
using System;

public class MD5
{
	/// <summary>
	/// MD5 함수.
	/// </summary>
	/// <returns>입력한 datas로부터 MD5 제작한 결과.</returns>
	/// <param name="datas"> MD5 할 대상 데이터.</param>
	public static string ComputeHash(byte[] datas)
	{
		var hashFunc = new MD5CryptoServiceProvider();
		byte[] results = hashFunc.ComputeHash(datas);
		// Gives 32 lowercase hex characters with no dashes.
		return BitConverter.ToString(results).ToLower().Replace("-", string.Empty);
	}
	
	/// <summary>
	/// string을 입력 받아 MD5 함수 계산 결과를 반환해준다.
	/// </summary>
	/// <returns>The hash.</returns>
	/// <param name="str">md5 input string.</param>
	public static string ComputeHash(string str)
	{
		// Hashes the UTF-16 little-endian bytes, so the result differs from an MD5 of the UTF-8
		// text.
		return ComputeHash(Encoding.Unicode.GetBytes(str));
	}
}
