// Stand-in for the game's server, written for this project: one request as the server stand-in reads it.
// Form fields come from the query string and from the body, which is either
// application/x-www-form-urlencoded (also when no content type is sent, as with WWW(url, form.data,
// headers)) or multipart/form-data (WWWForm with binary data: save_data, sync_pb).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;

namespace ServerStandIn
{
	/// <summary>
	/// Turns one HttpListenerRequest into an upper-cased method, a path without the base prefix or
	/// leading slashes, and form fields. The query string is parsed first, then the body, read
	/// whole into memory: as multipart when its content type says so, else as URL-encoded text. A
	/// body field therefore overwrites a query field of the same name, and a repeated name keeps
	/// its last value. Every named multipart part lands in Files; the text parts also land in
	/// Fields, and the indexer gives null for an absent field.
	/// </summary>
	internal sealed class ServerRequest
	{
		public string Method;
		/// <summary>Path below the server's base, unescaped, without the leading '/', e.g. "user/login/".</summary>
		public string Path;
		public NameValueCollection Headers;
		public readonly Dictionary<string, string> Fields = new Dictionary<string, string>();
		public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();

		public string this[string field]
		{
			get
			{
				string value;
				return Fields.TryGetValue(field, out value) ? value : null;
			}
		}

		public static ServerRequest Read(HttpListenerRequest request, string basePath)
		{
			var result = new ServerRequest();
			result.Method = request.HttpMethod.ToUpperInvariant();
			result.Headers = request.Headers;

			string path = Uri.UnescapeDataString(request.Url.AbsolutePath);
			if (basePath.Length > 0 && path.StartsWith(basePath, StringComparison.Ordinal))
				path = path.Substring(basePath.Length);
			result.Path = path.TrimStart('/');

			string query = request.Url.Query;
			if (query.Length > 1)
				ParseUrlEncoded(query.Substring(1), result.Fields);

			if (request.HasEntityBody)
			{
				byte[] body;
				using (var memory = new MemoryStream())
				{
					request.InputStream.CopyTo(memory);
					body = memory.ToArray();
				}

				string contentType = request.ContentType ?? string.Empty;
				if (contentType.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
					ParseMultipart(body, contentType, result);
				else
					ParseUrlEncoded(Encoding.UTF8.GetString(body), result.Fields);
			}
			return result;
		}

		static void ParseUrlEncoded(string text, Dictionary<string, string> fields)
		{
			foreach (string pair in text.Split('&'))
			{
				if (pair.Length == 0)
					continue;
				int eq = pair.IndexOf('=');
				string key = eq < 0 ? pair : pair.Substring(0, eq);
				string value = eq < 0 ? string.Empty : pair.Substring(eq + 1);
				fields[Unescape(key)] = Unescape(value);
			}
		}

		static string Unescape(string text)
		{
			return Uri.UnescapeDataString(text.Replace('+', ' '));
		}

		static void ParseMultipart(byte[] body, string contentType, ServerRequest result)
		{
			string boundary = null;
			foreach (string part in contentType.Split(';'))
			{
				string p = part.Trim();
				if (p.StartsWith("boundary=", StringComparison.OrdinalIgnoreCase))
					boundary = p.Substring("boundary=".Length).Trim('"');
			}
			if (string.IsNullOrEmpty(boundary))
				return;

			byte[] delimiter = Encoding.ASCII.GetBytes("--" + boundary);
			int pos = IndexOf(body, delimiter, 0);
			while (pos >= 0)
			{
				int start = pos + delimiter.Length;
				// "--" after the delimiter closes the body
				if (start + 1 < body.Length && body[start] == '-' && body[start + 1] == '-')
					break;
				start = SkipLineBreak(body, start);
				int next = IndexOf(body, delimiter, start);
				if (next < 0)
					break;

				int headerEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
				if (headerEnd < 0 || headerEnd > next)
					break;
				string headers = Encoding.UTF8.GetString(body, start, headerEnd - start);
				int dataStart = headerEnd + 4;
				int dataEnd = next;
				// the line break before the next delimiter belongs to the delimiter
				if (dataEnd - 2 >= dataStart && body[dataEnd - 2] == '\r' && body[dataEnd - 1] == '\n')
					dataEnd -= 2;

				string name = null;
				bool isFile = false;
				foreach (string line in headers.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
				{
					if (!line.StartsWith("Content-Disposition", StringComparison.OrdinalIgnoreCase))
					{
						if (line.StartsWith("Content-Type", StringComparison.OrdinalIgnoreCase) && !line.ToLowerInvariant().Contains("text/plain"))
							isFile = true;
						continue;
					}
					foreach (string item in line.Split(';'))
					{
						string it = item.Trim();
						if (it.StartsWith("name=", StringComparison.OrdinalIgnoreCase))
							name = it.Substring(5).Trim('"');
						else if (it.StartsWith("filename=", StringComparison.OrdinalIgnoreCase))
							isFile = true;
					}
				}

				if (name != null)
				{
					var data = new byte[dataEnd - dataStart];
					Buffer.BlockCopy(body, dataStart, data, 0, data.Length);
					// every part is kept as bytes (the sender may leave out file name and type of a binary part)
					result.Files[name] = data;
					if (!isFile)
						result.Fields[name] = Encoding.UTF8.GetString(data);
				}
				pos = next;
			}
		}

		static int SkipLineBreak(byte[] body, int pos)
		{
			if (pos + 1 < body.Length && body[pos] == '\r' && body[pos + 1] == '\n')
				return pos + 2;
			if (pos < body.Length && body[pos] == '\n')
				return pos + 1;
			return pos;
		}

		static int IndexOf(byte[] haystack, byte[] needle, int from)
		{
			for (int i = from; i <= haystack.Length - needle.Length; i++)
			{
				int j = 0;
				while (j < needle.Length && haystack[i + j] == needle[j])
					j++;
				if (j == needle.Length)
					return i;
			}
			return -1;
		}
	}
}
