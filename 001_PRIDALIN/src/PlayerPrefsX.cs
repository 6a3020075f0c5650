using UnityEngine;
using System;
using System.Text;

namespace PRIDALIN
{
	public static class PlayerPrefsX
	{
		public static void SetInt(string key, int value)
		{
			PlayerPrefs.SetInt(key, value);
		}

		/// <summary>
		/// False, with value 0, when the key was never stored.
		/// </summary>
		public static bool GetInt(string key, out int value)
		{
			if(!PlayerPrefs.HasKey(key))
			{
				value = 0;
				return false;
			}
			value = PlayerPrefs.GetInt(key);
			return true;
		}

		public static string EncodeTo64(string toEncode)
		{
			return Convert.ToBase64String(Encoding.UTF8.GetBytes(toEncode));
		}

		/// <summary>
		/// Its callers decode the product's hidden strings, which stay hidden.
		/// </summary>
		public static string DecodeFrom64(string encodedData)
		{
			throw new NotSupportedException("PlayerPrefsX.DecodeFrom64: hidden strings are not decoded.");
		}
	}
}
