/*
 * Network helpers that build the login request from the stored user account, hash text as
 * lowercase SHA-1 hex (with a fixed suffix for request hashes), check properties for the ArrowNull
 * marker by reflection and scan JSON character by character. The scanner rests on
 * ContainsStringAtCharArray, which finds a literal, and GetSandwichedString, which copies a
 * balanced span. ExtractObjectDataFromJSON and both SplitJsonData overloads combine these two, and
 * the string overloads convert to char arrays and back.
 */
using UnityEngine;
using System.Text;
using System;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Collections.Generic;

namespace HERO.Net
{
	public static class NetworkUtil
	{
		/// <summary>
		/// A marker with no data; CheckArrowNullAttribute tests a property for it.
		/// </summary>
		[AttributeUsage (AttributeTargets.Property, AllowMultiple=false)]
		public class ArrowNullAttribute : Attribute
		{
			public ArrowNullAttribute () {
			}
		}

		/// <summary>
		/// ログインリクエスト作成
		/// </summary>
		public static ReqUserLogin CreateLoginRequestAPI() {
			ReqUserLogin req = new ReqUserLogin();
			
			// The account GUID fills both login_id and platform_user_id.
			req.login_id = HERONetwork.UserAccount.GUID;
			req.login_passwd = HERONetwork.UserAccount.PassWord;
			req.client_version = ClientDefine.ClientVersion;
			req.platform_user_id = HERONetwork.UserAccount.GUID;
			req.ad_id = HERONetwork.UserAccount.AdId;
			return req;
		}

		/// <summary>
		/// 指定テキストからSHA1でハッシュを作成する
		/// </summary>
		/// <param name="text"></param>
		/// <returns></returns>
		public static string GetHashWithSHA1(string text)
		{
			SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider();
			byte[] inputBytes = System.Text.Encoding.UTF8.GetBytes(text);
			byte[] hash = sha1.ComputeHash(inputBytes);

			StringBuilder builder = new StringBuilder();
			for (int i = 0; i < hash.Length; i++)
			{
				// Two lowercase hex digits per byte, so the 20-byte SHA-1 digest yields 40
				// characters.
				builder.AppendFormat("{0:x2}", hash[i]);
			}

			return builder.ToString();
		}

		/// <summary>
		/// JSONから指定の名前の値を抽出する
		/// </summary>
		/// <returns>The object data from JSO.</returns>
		/// <param name="json">Json.</param>
		/// <param name="dataName">Data name.</param>
		public static string ExtractObjectDataFromJSON(string json, string dataName)
		{	
			return new string(ExtractObjectDataFromJSON(json.ToCharArray(), dataName));
		}
		public static char[] ExtractObjectDataFromJSON(char[] json, string dataName)
		{	
			// The key must be followed directly by the colon; whitespace is skipped only after it.
			// When the key is absent, or the value fits none of the cases below, the whole input
			// is returned unchanged.
			string original = "\"" + dataName + "\":";
			int offset = ContainsStringAtCharArray(json, original);

			if(offset < 0)
				return json;

			offset += original.Length;
			while(Char.IsWhiteSpace(json[offset]))
				offset ++;

			// Strings come back without their quotes and objects with their braces, e.g. "a":
			// {"b":1} yields {"b":1}.
			if(json[offset] == '"')
				return GetSandwichedString(json, offset, '\"', '\"', false);
			else if(json[offset] == '{')
				return GetSandwichedString(json, offset, '{', '}', true);

			// Any other value is read from at most 32 characters after the colon. A true or false
			// literal, or the first run of an optional minus sign and digits, dots, x or hex letters,
			// is returned.
			string value = new string(json, offset, Math.Min(32, json.Length - offset));

			Regex numberPattern = new Regex(@"true|false|-?[0-9xX\.a-fA-F]+");
			Match match = numberPattern.Match(value);

			if(!match.Success)
				return json;

			return match.ToString().ToCharArray();
		}

		/// <summary>
		/// JSONを分割してDictionaryにして返す(キーと値の文字列がそのまま取れるようになっている)
		/// </summary>
		/// <returns>The json data.</returns>
		/// <param name="json">Json.</param>
		public static Dictionary<string, string> SplitJsonData(string json)
		{
			Dictionary<string, string> dataDict = new Dictionary<string, string>();

			int offset = 0;

			while(offset < json.Length)
			{
				// Each pass reads a quoted key, then the next balanced {...} after it. Example
				// {"a":{"x":1},"b":{}}: key a at 1, offset 4, value {"x":1}, offset 11; the next
				// quote at 13 gives b and {}; no quote remains after 19, so the loop ends. A
				// repeated key makes Dictionary.Add throw.
				offset = json.IndexOf('"', offset);

				if (offset < 0)
					break;

				string key = GetSandwichedString(json, offset, '"', '"', false);
				offset += key.Length + 2;

				string data = GetSandwichedString(json, offset, '{', '}', true);
				offset += data.Length;

				dataDict.Add(key, data);
			}

			return dataDict;
		}
		public static Dictionary<string, char[]> SplitJsonData(char[] json, bool outputJsonLog = true)
		{
			Dictionary<string, char[]> dataDict = new Dictionary<string, char[]>();

			int offset = 0;
			while(offset < json.Length)
			{
				offset = Array.IndexOf(json, '"', offset);
				if (offset < 0)
					break;

				char[] key = GetSandwichedString(json, offset, '"', '"', false);
				offset += key.Length + 2;

				// Casting to uint turns -1 (not found) into uint.MaxValue, so whichever of { or [
				// actually appears first wins; brackets are tried when neither appears.
				uint bBegin = (uint)ContainsStringAtCharArray(json, "{",offset); 
				uint sBegin = (uint)ContainsStringAtCharArray(json, "[",offset);
				char[] data;
				if (bBegin < sBegin) {
					data = GetSandwichedString(json, offset, '{', '}', true);
				} else {
					data = GetSandwichedString(json, offset, '[', ']', true);
				}
				if(data == null)
				{
					// No balanced value was found: null is stored for the key and the scan moves
					// four characters on.
					offset += 4;
				}
				else
				{
					offset += data.Length;							
				}

				dataDict.Add(new string(key), data);
			}	

			return dataDict;
		}


		/// <summary>
		/// 文字がエクセプトスタートキャラクターとエクセプトエンドキャラクタで囲まれている場所のオフセットを返す。
		/// </summary>
		/// <returns>The sandwiched string.</returns>
		/// <param name="str">String.</param>
		/// <param name="offset">Offset.</param>
		/// <param name="begin">Begin.</param>
		/// <param name="end">End.</param>
		/// <param name="isIncludedSearchChar">検索用文字を含めるか</param>
		public static string GetSandwichedString(string str, int offset, char begin, char end, bool isIncludedSearchChar)
		{
			return new string(GetSandwichedString(str.ToCharArray(), offset, begin, end, isIncludedSearchChar));
		}
		public static char[] GetSandwichedString(char[] charArray, int offset, char begin, char end, bool isIncludedSearchChar)
		{
			int index = Array.IndexOf(charArray, begin, offset);

			if(index < 0)
				return null;

			int depth = 1; // 0でスプリット文字を探しに戻る
			// length is an exclusive end position, not a count: it starts just after the opening
			// character and ends one past the matching close.
			int length = index + 1;

			bool isIgnore = false;

			while(length < charArray.Length) 
			{
				// With isIncludedSearchChar set, quotes toggle isIgnore so brackets inside string
				// values are not counted, and a backslash skips the next character. Without it no
				// quotes are tracked, which lets begin and end both be '"' for keys: the end test
				// comes first, so the next quote closes at depth 0.
				if (isIncludedSearchChar == false) {
					
				} else if(charArray[length] == '"')
					isIgnore = !isIgnore;

				if (isIgnore) {
					if(length+1 >= charArray.Length) {
						break;
					}
					if (charArray [length] == '\\')
						length++;
				}
				else if(charArray[length] == end)
					depth--;
				else if(charArray[length] == begin)
					depth++;

				length++;

				if(depth <= 0)
					break;
			}

			// An unbalanced or unterminated span gives null.
			if(depth > 0)
				return null;

			// Drops the delimiters. Example x"ab" from offset 0: index 1, end 5, trimmed to 2..4,
			// giving ab.
			if (isIncludedSearchChar == false) {
				index++;
				length--;
			}

			// 文字列を配列にコピー
			char[] result = new char[length - index];
			Array.Copy(charArray, index, result, 0, result.Length);

			return result;
		}

		/// <summary>
		/// 指定文字が配列にあるかどうか
		/// </summary>
		/// <returns><c>true</c>, if at char array was containsed, <c>false</c> otherwise.</returns>
		/// <param name="array">Array.</param>
		/// <param name="searchKey">Search string.</param>
		/// <param name="offset">Offset.</param>
		public static int ContainsStringAtCharArray(char[] array, string searchKey, int offset = 0)
		{
			char[] searchKeyArray = searchKey.ToCharArray ();

			// Stops at array.Length minus the key length so offset+cnt stays in bounds; returns
			// the first match at or after offset, or -1.
			for (int i = array.Length - searchKey.Length; offset <= i; offset++) {
				int cnt = 0;
				for (; cnt < searchKey.Length; cnt++) {
					if (array [offset + cnt] != searchKeyArray [cnt])
						break;
				}

				if (cnt == searchKey.Length)
					return offset;
			}

			return -1;
		}


		/// <summary>
		/// ArrowNull属性が存在するかどうか
		/// </summary>
		/// <returns><c>true</c>, if arrow null attribute was checked, <c>false</c> otherwise.</returns>
		/// <param name="propInfo">Property info.</param>
		public static bool CheckArrowNullAttribute(PropertyInfo propInfo)
		{
			Attribute[] attrs = Attribute.GetCustomAttributes(propInfo, typeof(ArrowNullAttribute));
			foreach (Attribute attr in attrs) {

				if (attr is ArrowNullAttribute) {
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// リクエストを投げるときのSHA1ハッシュ作成関数
		/// </summary>
		public static string CreateHashForRequest(string text)
		{
			// The fixed suffix is appended before hashing, so the result differs from
			// GetHashWithSHA1(text).
			return GetHashWithSHA1(text + "REQUEST_HASH_SALT");
		}
	}
}
