// Stand-in for the engine's WWW and WWWForm: real HTTP (System.Net.Http), optionally through the proxy in WWW_PROXY.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW
	{
		static HttpClient client;
		static string clientProxy;
		static readonly object clientLock = new object();

		readonly string _url;
		volatile bool _done;
		byte[] _bytes = new byte[0];
		string _error;

		public WWW(string url) : this(url, null, null) { }

		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			_url = url;
			HttpRequestMessage req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
			if (postData != null) {
				req.Content = new ByteArrayContent(postData);
				if (headers != null)
					foreach (var h in headers) req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
			}
			Task.Run(() => Fetch(req));
		}

		// WWW_PROXY (e.g. http://127.0.0.1:8750) sends every request through that proxy; read per request
		static HttpClient Client()
		{
			lock (clientLock) {
				string proxy = Environment.GetEnvironmentVariable("WWW_PROXY");
				if (client == null || proxy != clientProxy) {
					clientProxy = proxy;
					HttpClientHandler handler = new HttpClientHandler();
					if (string.IsNullOrEmpty(proxy)) handler.UseProxy = false;
					else { handler.Proxy = new WebProxy(proxy); handler.UseProxy = true; }
					client = new HttpClient(handler);
				}
				return client;
			}
		}

		async Task Fetch(HttpRequestMessage req)
		{
			try {
				using (HttpResponseMessage resp = await Client().SendAsync(req)) {
					_bytes = await resp.Content.ReadAsByteArrayAsync();
					if (!resp.IsSuccessStatusCode) _error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
				}
			} catch (Exception e) {
				_error = e.GetBaseException().Message;
				if (string.IsNullOrEmpty(_error)) _error = e.GetType().Name;
			}
			_done = true;
		}

		public string url { get { return _url; } }
		public bool isDone { get { return _done; } }
		/// <summary>
		/// Progress here is only 0 before the answer and 1 after it, unlike Unity's WWW, which
		/// reports fractional download progress while the request runs.
		/// </summary>
		public float progress { get { return _done ? 1f : 0f; } }
		public string error { get { return _done ? _error : null; } }
		public byte[] bytes { get { return _done ? _bytes : new byte[0]; } }
		public string text { get { return _done ? Encoding.UTF8.GetString(_bytes) : ""; } }

		public void Dispose() { }

		// like the engine: UTF-8, space as '+', reserved and non-printable bytes as lowercase %xx
		public static string EscapeURL(string s)
		{
			if (s == null) return null;
			const string forbidden = "@&;:<>=?\"'/\\!#%+$,{}|^[]`";
			StringBuilder sb = new StringBuilder();
			foreach (byte b in Encoding.UTF8.GetBytes(s)) {
				if (b == ' ') sb.Append('+');
				else if (b < 32 || b > 126 || forbidden.IndexOf((char)b) >= 0) sb.Append('%').Append(b.ToString("x2"));
				else sb.Append((char)b);
			}
			return sb.ToString();
		}

		public static string UnEscapeURL(string s)
		{
			return s == null ? null : WebUtility.UrlDecode(s);
		}
	}

	public class WWWForm
	{
		readonly List<string> names = new List<string>();
		readonly List<string> values = new List<string>();

		public void AddField(string fieldName, string value)
		{
			names.Add(fieldName);
			values.Add(value);
		}

		public void AddField(string fieldName, int i)
		{
			AddField(fieldName, i.ToString());
		}

		public Dictionary<string, string> headers {
			get {
				Dictionary<string, string> h = new Dictionary<string, string>();
				h["Content-Type"] = "application/x-www-form-urlencoded";
				return h;
			}
		}

		// url-encoded like the engine: name=value pairs joined by '&'
		public byte[] data {
			get {
				StringBuilder sb = new StringBuilder();
				for (int i = 0; i < names.Count; i++) {
					if (i > 0) sb.Append('&');
					sb.Append(WWW.EscapeURL(names[i])).Append('=').Append(WWW.EscapeURL(values[i]));
				}
				return Encoding.UTF8.GetBytes(sb.ToString());
			}
		}
	}
}
