// Stand-in for Easy Save 2's ES2Writer (global namespace), written for this project: collects tagged values
// for one entry and stores them on Save (see ES2Store for where entries live and their format). Save keeps
// the tags the entry already holds and replaces those written; nothing is stored without Save.
// WriteRaw takes an entry's whole stored bytes (as ES2Reader.ReadRaw gives them) in place of its content.
using System;
using System.Collections.Generic;
using UnityEngine;

public sealed class ES2Writer : IDisposable
{
	readonly string path;
	readonly ES2Settings settings;
	readonly Dictionary<string, ES2Record> written = new Dictionary<string, ES2Record>();
	byte[] raw;
	bool disposed;

	ES2Writer(string path, ES2Settings settings)
	{
		this.path = path;
		this.settings = settings;
	}

	public static ES2Writer Create(string path, ES2Settings settings)
	{
		if (string.IsNullOrEmpty(path))
			throw new ArgumentException("Easy Save: an entry needs a path.", "path");
		if (ES2Store.Effective(settings).saveLocation == ES2Settings.SaveLocation.Resources)
			throw ES2Store.ReadOnly(path);
		return new ES2Writer(path, settings);
	}

	void Put(string tag, ES2Record record)
	{
		if (disposed)
			throw new ObjectDisposedException("ES2Writer");
		if (tag == null)
			throw new ArgumentNullException("tag");
		written[tag] = record;
	}

	public void Write<T>(T param, string tag)
	{
		Put(tag, ES2Values.ToRecord(param, typeof(T)));
	}

	public void Write<T>(T[] param, string tag)
	{
		Put(tag, ES2Values.ToRecord(param, typeof(T[])));
	}

	public void Write<T>(List<T> param, string tag)
	{
		Put(tag, ES2Values.ToRecord(param, typeof(List<T>)));
	}

	public void Write<TKey, TValue>(Dictionary<TKey, TValue> param, string tag)
	{
		Put(tag, ES2Values.ToRecord(param, typeof(Dictionary<TKey, TValue>)));
	}

	// The bytes replace the entry's content and the tags written before; tags written after are added to them.
	public void WriteRaw(byte[] bytes)
	{
		if (disposed)
			throw new ObjectDisposedException("ES2Writer");
		if (bytes == null)
			throw new ArgumentNullException("bytes");
		raw = (byte[])bytes.Clone();
		written.Clear();
	}

	public void Save()
	{
		if (disposed)
			throw new ObjectDisposedException("ES2Writer");

		Dictionary<string, ES2Record> records;
		if (raw != null)
		{
			// Raw bytes alone are stored as they came.
			if (written.Count == 0)
			{
				ES2Store.Store(path, settings, raw);
				return;
			}
			records = ES2Store.Decode(raw, settings, path);
		}
		else
		{
			records = Existing();
		}

		foreach (KeyValuePair<string, ES2Record> pair in written)
			records[pair.Key] = pair.Value;
		ES2Store.Store(path, settings, ES2Store.Encode(records, settings));
	}

	// The tags the entry holds now; an entry that cannot be read (another password, damaged) is replaced.
	Dictionary<string, ES2Record> Existing()
	{
		byte[] bytes = ES2Store.Load(path, settings);
		if (bytes == null)
			return new Dictionary<string, ES2Record>();
		try
		{
			return ES2Store.Decode(bytes, settings, path);
		}
		catch (Exception e)
		{
			Debug.LogWarning("Easy Save: '" + path + "' could not be read and is replaced: " + e.Message);
			return new Dictionary<string, ES2Record>();
		}
	}

	public void Dispose()
	{
		disposed = true;
		written.Clear();
		raw = null;
	}
}
