// Stand-in for the Unity engine's WWW and WWWForm (UnityEngine), written for this project: HTTP GET and POST
// over HttpClient (started at once, finished in the background; `yield return www` waits for isDone), file://
// URLs read from disk, and hosts the code names mapped to this machine by StandInSettings.MapUrl (no other
// host is reached).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient();

		volatile bool m_isDone;
		byte[] m_bytes = new byte[0];
		string m_error;
		Texture2D m_texture;
		AssetBundle m_bundle;
		string url;

		public WWW(string url) { Start(url, null, null); }

		public WWW(string url, WWWForm form)
		{
			if (form == null) { Start(url, null, null); return; }
			Start(url, form.data, form.headers);
		}

		public WWW(string url, byte[] postData, Hashtable headers) { Start(url, postData, headers); }

		public bool isDone { get { return m_isDone; } }

		// Null on success; the transport failure or "<status> <reason>" for HTTP status 400 and above.
		public string error { get { return m_isDone ? m_error : null; } }

		public byte[] bytes { get { return m_isDone ? m_bytes : new byte[0]; } }

		public string text
		{
			get
			{
				if (!m_isDone) return "";
				byte[] b = m_bytes;
				int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, skip, b.Length - skip);
			}
		}

		// The downloaded image as a texture of its size (no pixels are decoded).
		public Texture2D textureNonReadable { get { return texture; } }

		public Texture2D texture
		{
			get
			{
				if (m_texture == null)
				{
					m_texture = new Texture2D(2, 2);
					m_texture.LoadImage(bytes);
				}
				return m_texture;
			}
		}

		// A bundle over the downloaded file (file:// URL) or over the bytes; null when nothing arrived.
		public AssetBundle assetBundle
		{
			get
			{
				if (!m_isDone || m_error != null) return null;
				if (m_bundle == null)
				{
					string local = LocalPath(url);
					m_bundle = new AssetBundle(local, local != null ? Path.GetFileNameWithoutExtension(local) : "");
				}
				return m_bundle;
			}
		}

		// Nothing to free: the request has its own lifetime.
		public void Dispose() { }

		internal static string EscapeURL(string s) { return s == null ? null : Uri.EscapeDataString(s).Replace("%20", "+"); }

		static string LocalPath(string u)
		{
			if (u == null || !u.StartsWith("file:", StringComparison.OrdinalIgnoreCase)) return null;
			try
			{
				return new Uri(u).LocalPath;
			}
			catch (UriFormatException)
			{
				string p = u.Substring(5);
				while (p.StartsWith("//")) p = p.Substring(1);
				return p;
			}
		}

		void Start(string rawUrl, byte[] postData, Hashtable headers)
		{
			url = rawUrl;
			string local = LocalPath(rawUrl);
			if (local != null)
			{
				Task.Run(() => ReadFile(local));
				return;
			}
			string mapped = StandInSettings.MapUrl(rawUrl);
			HttpRequestMessage request;
			try
			{
				request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, mapped);
			}
			catch (Exception e)
			{
				Fail(e.Message);
				return;
			}
			// Only this machine is reached: any other host fails as unreachable.
			if (!request.RequestUri.IsLoopback)
			{
				request.Dispose();
				Fail("Cannot resolve destination host");
				return;
			}
			string contentType = null;
			if (headers != null)
			{
				foreach (DictionaryEntry h in headers)
				{
					string k = Convert.ToString(h.Key), v = Convert.ToString(h.Value);
					if (string.Equals(k, "Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = v;
					else request.Headers.TryAddWithoutValidation(k, v);
				}
			}
			if (postData != null)
			{
				ByteArrayContent content = new ByteArrayContent(postData);
				content.Headers.TryAddWithoutValidation("Content-Type", contentType ?? "application/x-www-form-urlencoded");
				request.Content = content;
			}
			Task.Run(() => Send(request));
		}

		async Task Send(HttpRequestMessage request)
		{
			try
			{
				using (HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false))
				{
					m_bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					if ((int)response.StatusCode >= 400) m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				m_error = e.InnerException != null ? e.Message + " (" + e.InnerException.Message + ")" : e.Message;
			}
			finally
			{
				request.Dispose();
				m_isDone = true;
			}
		}

		void ReadFile(string path)
		{
			try
			{
				m_bytes = File.ReadAllBytes(path);
			}
			catch (Exception e)
			{
				m_error = "Couldn't open file " + path + ": " + e.Message;
			}
			finally
			{
				m_isDone = true;
			}
		}

		void Fail(string message)
		{
			m_error = message;
			m_isDone = true;
		}
	}

	// Form fields for a POST: url-encoded, or multipart/form-data once binary data is added.
	public sealed class WWWForm
	{
		readonly List<string> names = new List<string>();
		readonly List<byte[]> values = new List<byte[]>();
		readonly List<string> fileNames = new List<string>();
		readonly List<string> types = new List<string>();
		readonly string boundary;
		bool containsFiles;

		public WWWForm()
		{
			boundary = "stand-in-" + Guid.NewGuid().ToString("N");
		}

		public void AddField(string fieldName, string value)
		{
			names.Add(fieldName);
			values.Add(Encoding.UTF8.GetBytes(value ?? ""));
			fileNames.Add(null);
			types.Add("text/plain; charset=\"utf-8\"");
		}

		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture)); }

		public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, null, null); }

		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
		{
			containsFiles = true;
			names.Add(fieldName);
			values.Add(contents ?? new byte[0]);
			fileNames.Add(fileName ?? fieldName + ".dat");
			types.Add(mimeType ?? "application/octet-stream");
		}

		// Content-Type of the body (a fresh table each time, as in Unity).
		public Hashtable headers
		{
			get
			{
				Hashtable h = new Hashtable();
				h["Content-Type"] = containsFiles ? "multipart/form-data; boundary=" + boundary : "application/x-www-form-urlencoded";
				return h;
			}
		}

		public byte[] data
		{
			get
			{
				MemoryStream ms = new MemoryStream();
				if (containsFiles)
				{
					for (int i = 0; i < names.Count; i++)
					{
						StringBuilder sb = new StringBuilder();
						sb.Append("--").Append(boundary).Append("\r\n");
						sb.Append("Content-Disposition: form-data; name=\"").Append(names[i]).Append('"');
						if (fileNames[i] != null) sb.Append("; filename=\"").Append(fileNames[i]).Append('"');
						sb.Append("\r\n");
						sb.Append("Content-Type: ").Append(types[i]).Append("\r\n\r\n");
						Put(ms, sb.ToString());
						ms.Write(values[i], 0, values[i].Length);
						Put(ms, "\r\n");
					}
					Put(ms, "--" + boundary + "--\r\n");
				}
				else
				{
					for (int i = 0; i < names.Count; i++)
					{
						if (i > 0) Put(ms, "&");
						Put(ms, WWW.EscapeURL(names[i]));
						Put(ms, "=");
						Put(ms, WWW.EscapeURL(Encoding.UTF8.GetString(values[i])));
					}
				}
				return ms.ToArray();
			}
		}

		static void Put(MemoryStream ms, string s)
		{
			byte[] b = Encoding.UTF8.GetBytes(s);
			ms.Write(b, 0, b.Length);
		}
	}
}
