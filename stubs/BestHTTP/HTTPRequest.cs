// Stand-in for the BestHTTP plug-in's request and response (namespace BestHTTP), written for this project from
// its one caller, RemoteFile: a HEAD or GET over HttpClient, the URL passed through
// UnityEngine.StandInSettings.MapUrl (so the fixed *.example hosts reach the server stand-in), an optional
// "Range: bytes=first-last" header, the body cut into fragments of StreamFragmentSize when streaming, and the
// callback posted to the game loop (UnityEngine.EngineLoop.Post) once the request has finished. A request that
// fails in transport calls back with a null response.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using UnityEngine;

namespace BestHTTP
{
	public enum HTTPMethods
	{
		Get,
		Head
	}

	public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

	public class HTTPRequest
	{
		static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = false, AllowAutoRedirect = true }) { Timeout = TimeSpan.FromSeconds(60) };

		readonly Uri uri;
		readonly HTTPMethods methodType;
		readonly OnRequestFinishedDelegate callback;
		long rangeFirst = -1, rangeLast = -1;

		public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback)
			: this(uri, HTTPMethods.Get, callback)
		{
		}

		public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
		{
			this.uri = uri;
			this.methodType = methodType;
			this.callback = callback;
			StreamFragmentSize = 4 * 1024;
		}

		/// <summary>When set, the response body is handed over as fragments of StreamFragmentSize (GetStreamedFragments).</summary>
		public bool UseStreaming { get; set; }
		public int StreamFragmentSize { get; set; }
		/// <summary>There is no cache here; requests always reach the server.</summary>
		public bool DisableCache { get; set; }

		/// <summary>Asks for bytes firstBytePos..lastBytePos, both included.</summary>
		public void SetRangeHeader(int firstBytePos, int lastBytePos)
		{
			rangeFirst = firstBytePos;
			rangeLast = lastBytePos;
		}

		public HTTPRequest Send()
		{
			var message = new HttpRequestMessage(methodType == HTTPMethods.Head ? HttpMethod.Head : HttpMethod.Get, StandInSettings.MapUrl(uri.AbsoluteUri));
			if (rangeFirst >= 0)
				message.Headers.Range = new RangeHeaderValue(rangeFirst, rangeLast >= 0 ? rangeLast : (long?)null);
			if (DisableCache)
				message.Headers.CacheControl = new CacheControlHeaderValue { NoCache = true };

			System.Threading.Tasks.Task.Run(async () =>
			{
				HTTPResponse result;
				string failure = null;
				try
				{
					using (var response = await client.SendAsync(message).ConfigureAwait(false))
					{
						byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
						result = new HTTPResponse((int)response.StatusCode, response, body, UseStreaming ? Math.Max(1, StreamFragmentSize) : 0);
					}
				}
				catch (Exception e)
				{
					failure = e.Message;
					result = null;
				}
				finally
				{
					message.Dispose();
				}
				EngineLoop.Post(() =>
				{
					if (failure != null)
						Debug.LogWarning("HTTPRequest " + methodType + " " + uri + " failed: " + failure);
					if (callback != null)
						callback(this, result);
				});
			});
			return this;
		}
	}

	public class HTTPResponse
	{
		readonly Dictionary<string, List<string>> headers = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
		readonly List<byte[]> fragments = new List<byte[]>();

		internal HTTPResponse(int statusCode, HttpResponseMessage response, byte[] body, int fragmentSize)
		{
			StatusCode = statusCode;
			foreach (var header in response.Headers.Concat(response.Content.Headers))
			{
				List<string> values;
				if (!headers.TryGetValue(header.Key, out values))
					headers[header.Key] = values = new List<string>();
				values.AddRange(header.Value);
			}
			if (fragmentSize > 0)
			{
				for (int offset = 0; offset < body.Length; offset += fragmentSize)
				{
					var fragment = new byte[Math.Min(fragmentSize, body.Length - offset)];
					Buffer.BlockCopy(body, offset, fragment, 0, fragment.Length);
					fragments.Add(fragment);
				}
			}
		}

		public int StatusCode { get; private set; }

		/// <summary>2xx, or 304.</summary>
		public bool IsSuccess
		{
			get { return (StatusCode >= 200 && StatusCode < 300) || StatusCode == 304; }
		}

		public bool HasHeader(string headerName)
		{
			return headers.ContainsKey(headerName);
		}

		/// <summary>The header's values (names compare without case), or null when absent.</summary>
		public List<string> GetHeaderValues(string name)
		{
			List<string> values;
			return headers.TryGetValue(name, out values) ? values.ToList() : null;
		}

		/// <summary>The fragments of a streamed body not yet taken; each call hands them over once.</summary>
		public List<byte[]> GetStreamedFragments()
		{
			var taken = fragments.ToList();
			fragments.Clear();
			return taken;
		}
	}
}
