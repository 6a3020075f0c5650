/*
 * Downloads one file over a raw TCP socket by writing an HTTP GET request by hand. The body goes
 * to a temporary file in the cache folder and is moved into persistent data once it is complete.
 * StartDownload runs the blocking steps: it connects, sends the request, reads the header lines,
 * parses Content-Length and opens the temporary file, and only then enables the component. Update
 * copies whatever bytes have arrived on each frame, tracks progress, and either finishes and calls
 * OnStreamDone or gives up after MaxTimeout seconds with no data. Instance points to the last
 * component that ran Awake.
 */
using System;

using System.Net.Sockets;

using System.IO;

using System.Text;
using System.Text.RegularExpressions;

using Rapid;
using Rapid.Unity;
using Rapid.Unity.Localization;
using UnityEngine;

public class FileStreamer : MonoExtended
{
    public delegate void OnDone();

    /// <summary>
    /// Expected body size taken from the Content-Length header; the transfer counts as finished
    /// once _bufferPosition reaches it and the socket has no pending data.
    /// </summary>
    private uint _contentLength;
    private int _bufferPosition;
    private int _read;

    private string _tempPath;
    private string _targetLocalPath;

    private NetworkStream _networkStream;
    private FileStream _fileStream;
    private Socket _client;
    private byte[] _buffer;

    private float _progress;
    private bool _success;

    public OnDone OnStreamDone;

    /// <summary>
    /// Seconds with no incoming data; each successful read resets it, and Update compares it
    /// against MaxTimeout.
    /// </summary>
    private float _dataTimer;

    /// <summary>
    /// Seconds; it is also used as the socket read timeout in milliseconds, so 60 becomes 60000 for
    /// the blocking header reads.
    /// </summary>
    public float MaxTimeout = 60.0f;

    public float Progress { get { return _progress; } }
    public bool DownloadCompleted { get { return _success; } }

    public static FileStreamer Instance = null;

    protected override void Awake()
    {
        base.Awake();
        Instance = this;
        // Starts disabled so Update does not poll a stream that does not exist yet; a successful
        // StartDownload turns it on.
        enabled = false;
    }

    private void OnApplicationQuit()
    {
        // Closes and deletes any partial temporary file so an interrupted download leaves nothing
        // half-written behind.
        TerminateDownload();
        Instance = null;
    }

    private void OnDisable()
    {
        _buffer = null;
    }

    public bool StartDownload(string server, string serverPath, string localTargetPath, out string error, out int fileSize, int port = 80, string protocol = "HTTP/1.1")
    {
        error = string.Empty;
        fileSize = -1;
        _success = false;

        // The leading slash joins the relative path onto both base folders, e.g. "movies/a.mp4"
        // becomes temporaryCachePath + "/movies/a.mp4" and persistentDataPath + "/movies/a.mp4".
        var localPath = "/" + localTargetPath;

        _tempPath = Application.temporaryCachePath + localPath;

        _targetLocalPath = Application.persistentDataPath + localPath;

        // Spaces in the path are escaped as %20, Connection: close asks the server to end the
        // connection after the body, and the blank line ends the headers.
        var target = "GET " + serverPath.Replace(" ", "%20") + " " + protocol + "\r\nHost: " + server + "\r\nUser-Agent: undefined\r\nConnection: close\r\n\r\n";

        if (Debug.isDebugBuild)
        {
            UnityEngine.Debug.Log(target);
        }

        try
        {
            _client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            if (Application.isEditor)
            {
                Debug.Log("buffer size " + _client.ReceiveBufferSize + "\ntimeout " + _client.ReceiveTimeout + "\ntimetolive " + _client.Ttl);
            }
        }
        catch
        {
            error = LanguageDatabase.GetText("NoNetwork");
            return false;
        }

        try
        {
            _client.Connect(server, port);
        }
        catch
        {
            error = LanguageDatabase.GetText("NoServer");
            return false;
        }

        try
        {
            _networkStream = new NetworkStream(_client);
            _networkStream.ReadTimeout = (int)(MaxTimeout * 1000);
        }
        catch
        {
            error = LanguageDatabase.GetText("NoServer");
            return false;
        }
        
        var buffer = Encoding.Default.GetBytes(target);

        try
        {
            _networkStream.Write(buffer, 0, buffer.Length);
        }
        catch
        {
            error = string.Empty;
            return false;
        }

        var reader = new BinaryReader(_networkStream, Encoding.Default);

        var responseString = string.Empty;

        string chr;

        try
        {
            // Builds each header line one char at a time until '\r', drops the '\n' that follows,
            // and stops at the empty line that separates the headers from the body.
            do
            {
                chr = string.Empty;
                var bc = reader.ReadChar();

                while (bc != '\r')
                {
                    chr += bc;
                    bc = reader.ReadChar();
                }

                reader.ReadChar();

                responseString += chr + "\r\n";
            } while (chr.Length > 0);
        }
        catch
        {
            error = LanguageDatabase.GetText("NoServer");
            _networkStream.Close();
            _client.Close();
            return false;
        }


        if (Debug.isDebugBuild)
            UnityEngine.Debug.Log(responseString);

        // The lookbehind captures only the digits after "Content-Length:" and one whitespace char,
        // ignoring case, e.g. "content-length: 52428800" gives 52428800.
        var sizeRegex = new Regex(@"(?<=Content-Length:\s)\d+", RegexOptions.IgnoreCase);

        var response = sizeRegex.Match(responseString);

        // A missing header, or a value too large for uint, closes the connection and reports the
        // request as failed.
        if (!response.Success || !uint.TryParse(response.Value, out _contentLength))
        {
            UnityEngine.Debug.LogWarning("Failed http request " + target);
            error = LanguageDatabase.GetText("NoMovie");
            _networkStream.Close();
            _client.Close();
            return false;
        }
        fileSize = (int)_contentLength;
        // Bodies of 10240 bytes or fewer are rejected with the same error.
        if (_contentLength <= 10 * 1024)
        {
            UnityEngine.Debug.LogWarning("Failed http request " + target);
            error = LanguageDatabase.GetText("NoMovie");
            return false;
        }

        if (File.Exists(_tempPath))
        {
            File.Delete(_tempPath);
        }
        _fileStream = new FileStream(_tempPath, FileMode.Create);

        // The 256 KiB buffer is reused between downloads; only OnDisable clears it.
        _buffer = _buffer ?? new byte[4096*64];

        if (Debug.isDebugBuild)
            UnityEngine.Debug.Log("Target file is " + _contentLength / (1024 * 1024) + " megabytes,  " + _contentLength + " bytes.");

        _progress = 0;

        // Keeps the download running in the background, and -1 stops the screen from going to
        // sleep during it.
        Application.runInBackground = true;
        Screen.sleepTimeout = -1;

        SetActive(true);
        enabled = true;

        return true;
    }

    private void TerminateDownload()
    {
        if (_fileStream != null)
        {
            _fileStream.Flush();
            _fileStream.Close();
            _fileStream = null;
        }

        if (File.Exists(_tempPath))
        {
            File.Delete(_tempPath);
            Debug.Log("Deleting temporary data.");
        }

        // Only the file stream is closed here; the socket references are dropped by Reset.
        Reset();
    }

    /// <summary>
    /// Clears counters and references so the next StartDownload starts from zero; _success and
    /// _progress are left alone, so DownloadCompleted and Progress stay readable afterwards.
    /// </summary>
    private void Reset()
    {
        _bufferPosition = 0;
        _contentLength = 0;
        _fileStream = null;
        _networkStream = null;
        _client = null;
        _dataTimer = 0;
        _tempPath = string.Empty;
        _targetLocalPath = string.Empty;
    }

    void Update()
    {
        if (_networkStream == null)
        {
            enabled = false;
            return;
        }

        // Keeps reading while bytes are still owed or more are pending; otherwise the download is
        // treated as finished.
        if ((_bufferPosition < _contentLength) || (_networkStream.DataAvailable))
        {
            if (_networkStream.DataAvailable)
            {
                _read = _networkStream.Read(_buffer, 0, _buffer.Length);
                _bufferPosition += _read;
                _fileStream.Write(_buffer, 0, _read);
                // Progress is a fraction of the body, e.g. 131072 of 524288 bytes gives 0.25.
                _progress = _bufferPosition / (float)_contentLength;

                _dataTimer = 0;
            }
            else
            {
                _dataTimer += RTime.RealDelta;
            }
        }
        else
        {
            if (Debug.isDebugBuild)
                Debug.Log("Downloaded finished " + _bufferPosition + " of " + _contentLength + " bytes.");
            _fileStream.Flush();
            _fileStream.Close();
            _networkStream.Close();
            _client.Close();
            _success = true;

            // File.Move throws if the destination exists, so an older copy is deleted first.
            if (File.Exists(_targetLocalPath))
            {
                File.Delete(_targetLocalPath);
            }
            File.Move(_tempPath, _targetLocalPath);

            // Reset runs before the callback so OnStreamDone can start a new download; if it does,
            // _networkStream is set again and the component stays enabled.
            Reset();

            if (OnStreamDone != null)
            {
                OnStreamDone();
                if(Application.isEditor) Debug.Log("Called on stream done");

                if (_networkStream == null)
                {
                    enabled = false;
                    return;
                }
            }
            else
            {
                enabled = false;
                return;
            }
        }

        // After MaxTimeout seconds without data the partial file is deleted and the download is
        // marked as failed.
        if (_dataTimer > MaxTimeout)
        {
            TerminateDownload();
            _success = false;
            enabled = false;
        }
    }
}
