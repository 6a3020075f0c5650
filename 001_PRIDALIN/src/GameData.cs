/*
 * Opens the "more" link or the download link for the current platform. On the first call it reads
 * that platform's resource file, decrypts it and takes the download link from its first line and
 * the "more" link from its second. CurrentPlatformData must be set before the first call, because
 * the links are read only once.
 */
using UnityEngine;

namespace PRIDALIN
{
	public class GameData
	{
		
		static string appendFilePath = "PRIDALINData/";

		public enum PlatformData{ 
			NONE , 
			IOS, 
			ANDROID_GOOGLEPLAY,
			ANDROID_AMAZON,
			WEBPLAYER
		}
		/// <summary>
		/// Picks the file that LoadIfNotLoaded reads. IOS, ANDROID_GOOGLEPLAY and ANDROID_AMAZON
		/// each map to their own file.
		/// </summary>
		public static PlatformData CurrentPlatformData = PlatformData.NONE ;

		static bool loaded = false;
		static string MoreLink ;
		static string DownloadLink ;

		static void LoadIfNotLoaded()
		{
			if(!loaded)
			{
				// Set before loading, so the file is read at most once.
				loaded = true;
				string fileName = "" ;
				if(CurrentPlatformData == PlatformData.IOS)
				{
					fileName = appendFilePath+"IOSConstants" ;
				}
				else if(CurrentPlatformData == PlatformData.ANDROID_GOOGLEPLAY)
				{
					fileName = appendFilePath+"PlayConstants" ;
				}
				else if(CurrentPlatformData == PlatformData.ANDROID_AMAZON)
				{
					fileName = appendFilePath+"AmazonConstants";
				}

				string hashtableTextFilePath = fileName;

				TextAsset mDataFile =Resources.Load(hashtableTextFilePath) as TextAsset;
				string hashtable = mDataFile.text;
				Resources.UnloadAsset(mDataFile);

				hashtable = hashtable.Decrypt("YOUR_ENCRYPTION_ACCESS_KEY");

				// Splits on the newline character; the text must have at least two lines, or
				// reading links[1] throws.
				string [] links = hashtable.Split("\n"[0]);
				DownloadLink =links[0];
				MoreLink =links[1];
			}
		}

		public static void CallMoreLink()
		{
			LoadIfNotLoaded();
			Application.OpenURL(MoreLink);
		}

		public static void RedirectToDownloadURL()
		{
			LoadIfNotLoaded();
			Application.OpenURL(DownloadLink);
		}
	}
}
