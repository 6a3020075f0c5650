/*
 * Scrambles strings by XOR-ing them with five key parts in turn, then Base64-encodes the result.
 * Decrypt reverses this by decoding first and then applying the parts in reverse order. Both
 * methods return an empty string unless the caller passes the matching access key.
 */
using System.Security.Cryptography;
using UnityEngine;

namespace PRIDALIN
{
	public static class StringEncryptEditor
	{
		const string RJPROZKEY = "YOUR_ENCRYPTION_ACCESS_KEY" ;

		static string[] mainkey = new string[]{
			"YOUR_MAIN_KEY_PART_1",
			"YOUR_MAIN_KEY_PART_2",
			"YOUR_MAIN_KEY_PART_3",
			"YOUR_MAIN_KEY_PART_4",
			"YOUR_MAIN_KEY_PART_5"
			};


		/// <summary>
		/// Cycles through the key. For a 3-character key, data characters 0, 1, 2, 3 use key
		/// characters 0, 1, 2, 0. Applying the same key twice restores the input.
		/// </summary>
		static string XOR(string data, string key)
		{
			char[] chars = data.ToCharArray();
			int keycounter =0 ;
			for (int i = 0; i < chars.Length; ++i)
			{
				chars[i] = (char)(chars[i] ^ key[keycounter]);
				keycounter ++ ;
				if(keycounter == key.Length) 
				{
					keycounter = 0 ;
				}
			}
			return new string(chars);
		}

		public static string Encrypt(this string data, string key)
		{
			if(key != RJPROZKEY)
			{
				Debug.LogError("You are not authorized to use this function : StringEncryptEditor.Encrypt");
				return "" ;
			}
			string a = data;
			for(int i = 0 ; i < 5 ; i++) 
			{
				a= XOR(a , mainkey[i]);
			}

			a = PlayerPrefsX.EncodeTo64(a);
			return a ;
		}

		public static string Decrypt(this string data , string key)
		{
			if(key != RJPROZKEY)
			{
				Debug.LogError("You are not authorized to use this function : StringEncryptEditor.Decrypt");
				return "" ;
			}

			string a = data;
			// If the Base64 decode throws, the error is ignored and the XOR passes run on the raw
			// input.
			try{
				a = PlayerPrefsX.DecodeFrom64(a);
			}
			catch{}

			for(int i = 0 ; i < 5 ; i++) 
			{
				a= XOR(a , mainkey[4-i]);
			}

			return a ;
		}


	}
}
