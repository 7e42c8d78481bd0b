// Stand-in for Easy Save 2's ES2Reader (global namespace), written for this project: reads the tagged values
// of one stored entry (see ES2Store for where entries live and their format). Create takes the entry's bytes;
// they are decrypted and parsed at the first tag asked for, so an unreadable entry throws from that read.
// Reading a tag the entry does not hold throws.
using System;
using System.Collections.Generic;
using System.IO;

public sealed class ES2Reader : IDisposable
{
	readonly string path;
	readonly ES2Settings settings;
	readonly byte[] stored;
	Dictionary<string, ES2Record> records;
	bool disposed;

	ES2Reader(string path, ES2Settings settings, byte[] stored)
	{
		this.path = path;
		this.settings = settings;
		this.stored = stored;
	}

	public static ES2Reader Create(string path, ES2Settings settings)
	{
		byte[] bytes = ES2Store.Load(path, settings);
		if (bytes == null)
			throw new FileNotFoundException("Easy Save: no entry '" + path + "' in " + ES2Store.Effective(settings).saveLocation + ".", path);
		return new ES2Reader(path, settings, bytes);
	}

	Dictionary<string, ES2Record> Records
	{
		get
		{
			if (disposed)
				throw new ObjectDisposedException("ES2Reader");
			if (records == null)
				records = ES2Store.Decode(stored, settings, path);
			return records;
		}
	}

	ES2Record Record(string tag)
	{
		ES2Record record;
		if (tag == null || !Records.TryGetValue(tag, out record))
			throw new KeyNotFoundException("Easy Save: tag '" + tag + "' was not found in '" + path + "'.");
		return record;
	}

	public bool TagExists(string tag)
	{
		return tag != null && Records.ContainsKey(tag);
	}

	public T Read<T>(string tag)
	{
		return (T)ES2Values.FromRecord(Record(tag), typeof(T), null, tag);
	}

	// Loads the tag into an existing object where its type allows (a Transform takes the stored local
	// position, rotation and scale) and returns it; for other types it returns the stored value.
	public T Read<T>(string tag, T existing)
	{
		return (T)ES2Values.FromRecord(Record(tag), typeof(T), existing, tag);
	}

	public T[] ReadArray<T>(string tag)
	{
		return (T[])ES2Values.FromRecord(Record(tag), typeof(T[]), null, tag);
	}

	public List<T> ReadList<T>(string tag)
	{
		return (List<T>)ES2Values.FromRecord(Record(tag), typeof(List<T>), null, tag);
	}

	public Dictionary<TKey, TValue> ReadDictionary<TKey, TValue>(string tag)
	{
		return (Dictionary<TKey, TValue>)ES2Values.FromRecord(Record(tag), typeof(Dictionary<TKey, TValue>), null, tag);
	}

	// The entry's whole stored bytes (encrypted when the entry is), as ES2Writer.WriteRaw takes them back.
	public byte[] ReadRaw()
	{
		if (disposed)
			throw new ObjectDisposedException("ES2Reader");
		return (byte[])stored.Clone();
	}

	public void Dispose()
	{
		disposed = true;
		records = null;
	}
}
