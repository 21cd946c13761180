// Stands in for the Unity engine: WWW, real HTTP through System.Net.Http. When the environment variable GAME_LOOPBACK
// is set (e.g. "http://127.0.0.1:5123"), it replaces every request's scheme, host and port; path and query are kept.
// Game time is not wall-clock time here, so a request finishes the moment the game looks at it (within the timeout).
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine {
	public sealed class WWW : IDisposable, IEngineWait {
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

		readonly Task task;
		byte[] body = new byte[0];
		string failure;
		readonly Dictionary<string, string> headers = new Dictionary<string, string>();

		public WWW(string url) : this(url, null, null) { }

		/// <summary>POST when postData is given, else GET.</summary>
		public WWW(string url, byte[] postData, Dictionary<string, string> headers) {
			string loopback = Environment.GetEnvironmentVariable("GAME_LOOPBACK");
			if (!string.IsNullOrEmpty(loopback)) url = new Uri(new Uri(loopback), new Uri(url).PathAndQuery).ToString();
			var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
			if (postData != null) {
				request.Content = new ByteArrayContent(postData);
				request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
			}
			foreach (var h in headers ?? new Dictionary<string, string>()) {
				if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null) {
					request.Content.Headers.Remove(h.Key);
					request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
				}
			}
			task = Send(request);
		}

		async Task Send(HttpRequestMessage request) {
			try {
				using HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false);
				body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
				headers["STATUS"] = $"HTTP/{response.Version} {(int)response.StatusCode} {response.ReasonPhrase}";
				foreach (var h in response.Headers) headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
				foreach (var h in response.Content.Headers) headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
				if (!response.IsSuccessStatusCode) failure = $"{(int)response.StatusCode} {response.ReasonPhrase}";
			} catch (Exception e) {
				failure = e is TaskCanceledException ? "Request timeout" : e.Message;
			}
		}

		public bool isDone => task.Wait(TimeSpan.FromSeconds(15));
		public string error { get { task.Wait(); return failure; } }
		public byte[] bytes { get { task.Wait(); return body; } }
		public string text => Encoding.UTF8.GetString(bytes);
		public Dictionary<string, string> responseHeaders { get { task.Wait(); return headers; } }

		bool IEngineWait.keepWaiting => !isDone;

		public static string EscapeURL(string s) => WebUtility.UrlEncode(s);

		public void Dispose() { }
	}
}
