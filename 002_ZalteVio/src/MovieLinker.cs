/*
 * Finds, streams and downloads movie files, one download at a time, from a server that first hands
 * out the real address of each file. GetRealUrlRoutine builds a request address from the movie id,
 * the current language, the resolution and a time-based MD5 token, then reads the file's address
 * from the response body. StreamMovieRoutine passes that address, or a local file path, to the
 * full-screen player. Download, StartDownloadRoutine, Update and OnMovieResult share
 * _downloadQueue: its head is the file being fetched by FileStreamer, and Update pops it once
 * FileStreamer turns itself off.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;

using UnityEngine;
using Rapid;
using Rapid.Unity;
using Rapid.Unity.Localization;
using ZalteVio;

public class MovieLinker : MonoExtended
{
	public const string		VideoFormat = "mp4";
	private const string 	Protocoll = "http://";

	/// <summary>
	/// Called once the start of a download has either been handed to FileStreamer (failed false) or
	/// given up (failed true).
	/// </summary>
	private delegate void OnVideoDownload(MovieInfo video, bool failed);

	public string			ServerUrl;
	public string 			ServerMoviePath;
    public AudioReference   QueueSound;
    public AudioReference   FinishedSound;
    public AudioReference   FailedSound;
	/// <summary>
	/// Set in Awake; MovieInfo reads local paths through it.
	/// </summary>
	public static MovieLinker Instance = null;

	/// <summary>
	/// True while a DequeueDownloadLoop chain is fetching the next queued movie, so Update starts
	/// only one chain.
	/// </summary>
	private bool _runningDequeue = false;

	protected override void Awake()
	{
		base.Awake();
		Instance = this;

		QueueSound.Initialize();
        FinishedSound.Initialize();
        FailedSound.Initialize();
		// Update only tracks downloads, so it stays off until Download or StartDownloadRoutine
		// enables it.
		enabled = false;
	}

	/// <summary>
	/// Disabling happens when the queue runs empty, so the flags go back to their idle values: no
	/// chain running, and Update checks FileStreamer.
	/// </summary>
	private void OnDisable()
	{
		_runningDequeue = false;
		_checkDownloading = true;
	}

	/// <summary>
	/// The input is encoded as ASCII, and the 16-byte digest becomes 32 hex characters, uppercase
	/// unless lowercase is set.
	/// </summary>
	public static string Md5Hash(string input, bool lowercase = false)
	{
		var md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
		var textToHash = System.Text.Encoding.ASCII.GetBytes(input);
		var result = md5.ComputeHash(textToHash);
		var sb = new System.Text.StringBuilder();
		var format = lowercase ? "x2" : "X2";
		for(int i = 0; i < result.Length; i++)
		{
		    sb.Append(result[i].ToString(format));
		}
		return sb.ToString();
	}

	/// <summary>
	/// Whole seconds since the Unix epoch in UTC; integer division drops the fraction of a second.
	/// </summary>
	public static long UnixTime()
	{
	    var runTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
	    var now = DateTime.Now.ToUniversalTime();
	    TimeSpan span = now - runTime;
	    return span.Ticks / TimeSpan.TicksPerSecond;
	}
	
	/// <summary>
	/// The seconds are cast to uint and written in hex, so 255 seconds gives "FF"; "X2" only pads
	/// to at least two digits.
	/// </summary>
	public static string HexTime(bool lowercase = false)
	{
		uint time = (uint)UnixTime();
		var format = lowercase ? "x2" : "X2";
		return time.ToString(format);
	}

    /// <summary>
    /// Iterator methods cannot take out or ref parameters, so a coroutine hands its result back
    /// through this object.
    /// </summary>
    internal class ReturnString
    {
        public string Result = null;
    }

	public string LocalPath
	{
		get {return Application.persistentDataPath + "/";}
	}

	public string GetLocalPath(string source)
	{
		return LocalPath + GetMoviePath(source);
	}

	/// <summary>
	/// For example, source "intro", language string "en" and the default "720P" give
	/// "intro_en_720P.mp4".
	/// </summary>
	public string GetMoviePath(string source)
	{
		return source + "_" + LanguageDatabase.CurrentLanguageString + "_" + _resolution +".mp4";
	}

	public string GetServerUrl(string source)
	{
		return ServerUrl + GetServerLocalUrl(source);
	}

	/// <summary>
	/// Gives ServerMoviePath + "/" + token + "/" + hexTime + "/link.php?id=" + the movie file name.
	/// </summary>
	public string GetServerLocalUrl(string source)
	{
		var path = GetMoviePath(source);
		var tokenUrl = ServerMoviePath + "/" + GetMovieToken(path);
		return tokenUrl;
	}

	internal static string GetServerToken(string fileName, string hexTime)
	{
		// The token is the MD5 of a fixed prefix plus hexTime, so it changes each second along
		// with the time part of the link.
		var str = "<SERVER_TOKEN_SALT>" + hexTime;

		return Md5Hash(str);
	}

	internal static string GetMovieToken(string fileName)
	{
		var hexTime = HexTime();
		var token = GetServerToken(null, hexTime);
		// The token and the time in the link come from the same hexTime value, so they always
		// match each other.
		var url = token + "/" + hexTime + "/" + "link.php?id=" + fileName;
		return url;
	}

	/// <summary>
	/// Leaves result.Result null when offline or when the request fails, after showing a popup;
	/// callers test for null to stop.
	/// </summary>
	internal IEnumerator GetRealUrlRoutine(string source, bool local, ReturnString result)
	{
		result.Result = null;
		if (local)
		{
			var path = GetLocalPath(source);
			result.Result = "file://" + path;
			yield break;
		}

		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			PopupDialog.ShowPopup(LanguageDatabase.GetText("NoServer"), 2.5f, true);
			yield break;
		}

		var url = Protocoll + GetServerUrl(source);
		var request = new WWW(url);
		yield return request;

		if (!string.IsNullOrEmpty(request.error))
		{
			PopupDialog.ShowPopup(request.error, 10f, true);
			yield break;
		}

		if (Application.isEditor)
		{
			Debug.Log("request: " + request.bytesDownloaded + " bytes. text: " + request.text);
		}

		url = Protocoll + request.text;
		result.Result = url;
	}

	public Color MovieBgColor = Color.black;
	public bool IsPlaying {get;set;}

	public void StreamMovie(string source, bool local = false)
	{
		StartCoroutine(StreamMovieRoutine(source, local));
	}

	/// <summary>
	/// Every exit after IsPlaying is set clears it again and starts EnableSleep, which restores
	/// runInBackground and the sleep timeout.
	/// </summary>
	public IEnumerator StreamMovieRoutine(string source, bool local)
	{
		// A second call does nothing while a movie is playing.
		if (IsPlaying) yield break;

		IsPlaying = true;

		// Kept so EnableSleep can put back the app's own background setting after playback.
		var wasInBackground = Application.runInBackground;
		Application.runInBackground = true;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		yield return new WaitForSeconds(0.1f);
		
		if (local)
		{
			var path = GetLocalPath(source);
			if (Debug.isDebugBuild)
			{
				Debug.Log("Streaming local video: " + path);
				if (Application.isEditor)
				{
					Application.OpenURL("file:" + path);
				}
			}
			LaunchMovie("file://" + path);
			IsPlaying = false;
			StartCoroutine(EnableSleep(0.1f, wasInBackground));
			yield break;
		}

		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			PopupDialog.ShowPopup(LanguageDatabase.GetText("NoServer"), 2.5f, true);
			IsPlaying = false;
			StartCoroutine(EnableSleep(0.1f, wasInBackground));
			yield break;
		}

		ReturnString result = new ReturnString();
		// This waits for the address lookup to finish before going on.
		yield return StartCoroutine(GetRealUrlRoutine(source, false, result));
		if (result.Result == null)
		{
			IsPlaying = false;
			StartCoroutine(EnableSleep(0.1f, wasInBackground));
			yield break;
		}

		var url = result.Result;
		if (Debug.isDebugBuild)
		{
			Debug.Log("Streaming video:" + url);
		}

		// The large activity indicator stays up around the call to the full-screen player.
		Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Large);
		Handheld.StartActivityIndicator();

		LaunchMovie(url);

		Handheld.StopActivityIndicator();
		if (Application.isEditor)
		{
			Debug.Log("Is playing video " + IsPlaying);
		}

		IsPlaying = false;
		StartCoroutine(EnableSleep(0.1f, wasInBackground));
	}

	private void LaunchMovie(string url)
	{
		if (Debug.isDebugBuild)
		{
			Debug.Log("Playing video: " + url);
		}

		if (Application.isEditor)
		{
			Application.OpenURL(url);
		}

		Handheld.PlayFullScreenMovie(url, MovieBgColor, FullScreenMovieControlMode.Full, FullScreenMovieScalingMode.AspectFit);
	}

	/// <summary>
	/// A video already marked Downloading is ignored, so the same movie cannot enter the queue
	/// twice.
	/// </summary>
	public void Download(MovieInfo video)
	{
		if (video.Downloading)
		{
			Debug.Log(video.Id + " already downloading.");
			return;
		}

		video.Downloading = true;
		// Emptiness is checked before adding, because only a download arriving at an empty queue
		// starts at once.
		var emtyQueue = _downloadQueue.Count <= 0;
		QueueSound.Play();

		if (emtyQueue)
		{
			// The video heads the queue while its link is asked for, so a second download waits
			// behind it, and Update leaves it until it has started.
			_downloadQueue.Add(video);
			_checkDownloading = false;
			StartDownload(video, delegate(MovieInfo info, bool failed)
			{
				if (failed)
				{
					// A failure takes it off the queue, able to download again, and starts the next.
					video.Downloading = false;
					OnMovieResult(info, true);
					return;
				}
				// On success the download screen shows the icon, and enabling the component lets
				// Update follow the progress.
				DownloadScreen.Instance.Show(video.Icon);
				enabled = true;
			});
		}
		else
		{
			// A later video only waits here; after the head finishes, Update starts it through
			// DequeueDownloadLoop.
			DownloadScreen.Instance.Queue(video.Icon);
			_downloadQueue.Add(video);
			enabled = true;
		}
	}

	private string _resolution = "720P";

	/// <summary>
	/// Index 0 is the movie being fetched or having its address looked up; later entries wait in
	/// order.
	/// </summary>
	private List<MovieInfo> _downloadQueue = new List<MovieInfo>(2);

	private void StartDownload(MovieInfo video, OnVideoDownload onStart)
	{
		StartCoroutine(StartDownloadRoutine(video, onStart));
	}

	/// <summary>
	/// Looks up the real address, splits it into host and path, and hands them to FileStreamer;
	/// every failure reports through onStart(video, true).
	/// </summary>
	private IEnumerator StartDownloadRoutine(MovieInfo video, OnVideoDownload onStart)
	{
		ReturnString result = new ReturnString();
		yield return StartCoroutine(GetRealUrlRoutine(video.Id, false, result));

		if (result.Result == null)
		{
			onStart(video, true);
			yield break;
		}

		var url = result.Result;

		int index =Rapid.StringTools.FindInString(url, ServerMoviePath, 0, 1);
		if (index < 0)
		{
			if (Application.isEditor)
			{
				Debug.LogWarning("Unable to find sub string in returned url..");
			}
			onStart(video, true);
			yield break;
		}

		var serverUrl  = url.Substring(0, index).Replace(Protocoll, string.Empty);
		var serverPath = url.Substring(index);
		string error;
		int fileSize;
		if (!FileStreamer.Instance.StartDownload(serverUrl, serverPath, GetMoviePath(video.Id), out error, out fileSize))
		{
			FailedSound.Play();
			PopupDialog.ErrorInstance.Show(error, 2.5f);

			onStart(video, true);
			yield break;
		}

		// FileSize is stored in PlayerPrefs, and MovieInfo.UpdateState later deletes a local file
		// whose length differs from it.
		video.FileSize = fileSize;
		enabled = true;

		onStart(video, false);
		// This is set only after the callback, so Update cannot take a finished FileStreamer as
		// this movie's result while it is still starting.
		_checkDownloading = true;
	}

	/// <summary>
	/// While false, Update only copies the progress and does not pop the queue; it is false while
	/// the address of the queue head is being looked up.
	/// </summary>
	bool _checkDownloading = true;

	/// <summary>
	/// A disabled FileStreamer means the head's transfer has ended; DownloadCompleted then decides
	/// whether it counts as downloaded or failed.
	/// </summary>
	void Update()
	{
		if (_checkDownloading && !FileStreamer.Instance.enabled)
		{
			if (_downloadQueue.Count <= 0)
			{
				enabled = false;
				return;
			}

			var video = _downloadQueue[0];
			video.Downloading = false;
			_downloadQueue.RemoveAt(0);
			if (FileStreamer.Instance.DownloadCompleted)
			{
				video.OnDownloaded();
				PopupDialog.ShowPopup(LanguageDatabase.GetText("DownloadedMovie") + ": \n" + video.Title, 3f, false);
                FinishedSound.Play();
			}
			else
			{
				PopupDialog.ShowPopup(LanguageDatabase.GetText("DownloadError") + "\n\"" + video.Title + "\"", 3.0f, true);
			}

			DownloadScreen.Instance.Dequeue();
			DownloadScreen.Instance.Percent = 0;

			if (_downloadQueue.Count <= 0)
			{
				enabled = false;
			}
			else
			{
				// The next head needs its address looked up first, so checking pauses until
				// StartDownloadRoutine sets it back to true.
				_checkDownloading = false;
				if (!_runningDequeue)
				{
					_runningDequeue = true;
					StartCoroutine(DequeueDownloadLoop());
				}
			}
		}
		else
		{
			DownloadScreen.Instance.Percent = FileStreamer.Instance.Progress;
		}
	}

	/// <summary>
	/// Starts the download of the current queue head, with OnMovieResult handling the result.
	/// </summary>
	private IEnumerator DequeueDownloadLoop()
	{
		var source = _downloadQueue[0];
		yield return StartCoroutine(StartDownloadRoutine(source, OnMovieResult));
	}

	/// <summary>
	/// On failure the head is dropped and the next one is tried, so one bad movie does not stop the
	/// rest; when the queue empties the component turns off.
	/// </summary>
	private void OnMovieResult(MovieInfo video, bool failed)
	{
		if (failed)
		{
			video.Downloading = false;
			if (Application.isEditor)
			{
				Debug.LogWarning("Failed movie download.");
			}

			if (_downloadQueue.Count <= 0)
			{
				enabled = false;
				return;
			}

			_downloadQueue.RemoveAt(0);
			if (_downloadQueue.Count <= 0)
			{
				enabled = false;
				return;
			}

			StartCoroutine(DequeueDownloadLoop());
		}
		else
		{
			// The chain is finished once FileStreamer is fetching, so Update may start another
			// when this one ends.
			_runningDequeue = false;
		}
	}

	/// <summary>
	/// After the delay, the background setting saved by StreamMovieRoutine comes back and the
	/// screen may sleep again.
	/// </summary>
	private IEnumerator EnableSleep(float delay, bool wasInBackground)
	{
		yield return new WaitForSeconds(delay);

		Application.runInBackground = wasInBackground;
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
	}
}
