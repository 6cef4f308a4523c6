// Stand-in for the Unity engine's WWW download and WWWForm: real HTTP through one HttpClient (which follows the
// http_proxy and https_proxy environment variables and accepts any server certificate, so the stand-ins' own
// self-signed one passes), run on a task; isDone flips when the answer is in. While
// Application.internetReachability is NotReachable, a request fails at once with an error.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient sClient = new HttpClient(new HttpClientHandler { ServerCertificateCustomValidationCallback = HttpClientHandler.DangerousAcceptAnyServerCertificateValidator });
		static int sInFlight;

		/// <summary>Requests started and not yet done (the host paces frames to real time while any run).</summary>
		public static int InFlight => Volatile.Read(ref sInFlight);

		readonly CancellationTokenSource mCancel = new CancellationTokenSource();
		int mDone;
		byte[] mBytes;
		string mError;

		/// <summary>GET url.</summary>
		public WWW(string url) : this(new HttpRequestMessage(HttpMethod.Get, url))
		{
		}

		/// <summary>POST postData to url with the given headers (GET when postData is null).</summary>
		public WWW(string url, byte[] postData, Hashtable headers) : this(Request(url, postData, headers))
		{
		}

		/// <summary>POST the form to url.</summary>
		public WWW(string url, WWWForm form) : this(new HttpRequestMessage(HttpMethod.Post, url) { Content = form.Content() })
		{
		}

		static HttpRequestMessage Request(string url, byte[] postData, Hashtable headers)
		{
			var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
			if (postData != null)
				request.Content = new ByteArrayContent(postData);
			if (headers != null)
				foreach (DictionaryEntry h in headers)
					if (!request.Headers.TryAddWithoutValidation((string)h.Key, (string)h.Value))
						request.Content?.Headers.TryAddWithoutValidation((string)h.Key, (string)h.Value);
			return request;
		}

		WWW(HttpRequestMessage request)
		{
			Interlocked.Increment(ref sInFlight);
			if (Application.internetReachability == NetworkReachability.NotReachable)
				Finish(null, "No network connection");
			else
				Task.Run(() => Perform(request));
		}

		async Task Perform(HttpRequestMessage request)
		{
			byte[] bytes = null;
			string error = null;
			try
			{
				using (HttpResponseMessage response = await sClient.SendAsync(request, mCancel.Token))
				{
					bytes = await response.Content.ReadAsByteArrayAsync(mCancel.Token);
					if (!response.IsSuccessStatusCode)
						error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				error = e.Message;
			}
			Finish(bytes, error);
		}

		/// <summary>Records the outcome once: the first of the answer and Dispose wins.</summary>
		void Finish(byte[] bytes, string error)
		{
			lock (mCancel)
			{
				if (isDone)
					return;
				mBytes = bytes ?? new byte[0];
				mError = error;
				Volatile.Write(ref mDone, 1);
			}
			Interlocked.Decrement(ref sInFlight);
		}

		public bool isDone => Volatile.Read(ref mDone) != 0;

		/// <summary>Null when the request went fine; the status ("404 Not Found") or the failure otherwise.</summary>
		public string error => isDone ? mError : null;

		public byte[] bytes => isDone ? mBytes : new byte[0];

		public string text => Encoding.UTF8.GetString(bytes);

		/// <summary>A texture from the downloaded bytes (see Texture2D.LoadImage).</summary>
		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(2, 2);
				t.LoadImage(bytes);
				return t;
			}
		}

		/// <summary>Aborts the request if it still runs; it then counts as done, with an error.</summary>
		public void Dispose()
		{
			Finish(null, "aborted");
			mCancel.Cancel();
		}
	}

	/// <summary>Form fields to POST; the game posts empty forms.</summary>
	public class WWWForm
	{
		internal HttpContent Content() => new FormUrlEncodedContent(new KeyValuePair<string, string>[0]);
	}
}
