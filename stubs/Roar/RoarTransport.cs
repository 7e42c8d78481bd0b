// Stand-in for the Roar SDK's transport, written for this project: each SDK call is a form POST to
// DefaultRoar.roarAPIUrl + "/roar/<component>/<action>/" on the server stand-in (stubs/Server), answered with
// JSON {"code": 200, "msg": "", ...}. The request runs on a thread-pool thread; its answer is handed to the game
// through UnityEngine.EngineLoop.Post, so callbacks run on the game loop thread at the next frame.
// A transport failure answers code 0 with the error text as msg.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using UnityEngine;

namespace Roar
{
	internal static class RoarTransport
	{
		static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(30) };

		/// <summary>Posts the fields; done(code, msg, body) runs on the game loop (body null on failure).</summary>
		public static void Post(DefaultRoar roar, string path, IDictionary<string, string> fields, Action<int, string, JsonNode> done)
		{
			string url = StandInSettings.MapUrl(DefaultRoar.roarAPIUrl.TrimEnd('/') + path);
			var form = fields.Where(f => f.Value != null).ToList();
			System.Threading.Tasks.Task.Run(async () =>
			{
				int code;
				string msg;
				JsonNode body = null;
				long bytes = 0;
				try
				{
					using (var response = await client.PostAsync(url, new FormUrlEncodedContent(form)).ConfigureAwait(false))
					{
						byte[] content = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
						bytes = content.Length;
						if (!response.IsSuccessStatusCode)
						{
							code = (int)response.StatusCode;
							msg = "HTTP " + code + " " + response.ReasonPhrase;
						}
						else
						{
							body = JsonNode.Parse(Encoding.UTF8.GetString(content));
							code = Int(body, "code");
							msg = Str(body, "msg");
						}
					}
				}
				catch (Exception e)
				{
					code = 0;
					msg = e.Message;
					body = null;
				}
				EngineLoop.Post(() =>
				{
					if (roar != null)
						roar.totalBytesUsed += bytes;
					done(code, msg, body);
				});
			});
		}

		public static string Str(JsonNode node, string key)
		{
			var value = node == null ? null : node[key];
			return value == null ? string.Empty : value.ToString();
		}

		public static int Int(JsonNode node, string key)
		{
			return (int)Long(node, key);
		}

		public static long Long(JsonNode node, string key)
		{
			long result;
			return long.TryParse(Str(node, key), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out result) ? result : 0;
		}

		public static bool Bool(JsonNode node, string key)
		{
			string text = Str(node, key);
			return text == "1" || string.Equals(text, "true", StringComparison.OrdinalIgnoreCase);
		}

		public static IEnumerable<JsonNode> Array(JsonNode node, string key)
		{
			var value = node == null ? null : node[key] as JsonArray;
			return value == null ? Enumerable.Empty<JsonNode>() : value.Where(v => v != null);
		}
	}
}
