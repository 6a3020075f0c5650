// Stand-in for the Unity engine (UnityEngine): WWW, an HTTP GET run in the background; a coroutine may yield it until done. Only the members the project's code calls.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW : IEngineWait
	{
		static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		readonly Task m_Task;
		byte[] m_Bytes = new byte[0];
		string m_Error;

		public WWW(string url)
		{
			m_Task = Fetch(url);
		}

		async Task Fetch(string address)
		{
			try
			{
				using (HttpResponseMessage response = await s_Client.GetAsync(address).ConfigureAwait(false))
				{
					byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					if (!response.IsSuccessStatusCode) m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
					m_Bytes = body;
				}
			}
			catch (Exception e)
			{
				m_Error = e.GetBaseException().Message;
			}
		}

		public bool isDone { get { return m_Task.IsCompleted; } }
		bool IEngineWait.IsDone { get { return isDone; } }

		public string error { get { return isDone ? m_Error : null; } }
		public byte[] bytes { get { return isDone ? m_Bytes : new byte[0]; } }
		public int bytesDownloaded { get { return bytes.Length; } }

		public string text
		{
			get
			{
				byte[] b = bytes;
				int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, skip, b.Length - skip);
			}
		}
	}
}
