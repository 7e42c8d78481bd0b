// Stand-in for Easy Save 2 (global namespace), written for this project: where an entry's bytes live and
// the stand-in's own entry format. Not the plug-in's format.
//
// Locations: SaveLocation.File is the file <Application.persistentDataPath>/<path>; SaveLocation.PlayerPrefs
// is the PlayerPrefs string under the key <path>, holding the entry's bytes in Base64; SaveLocation.Resources
// is the TextAsset <path without extension> of the Resources folder, read only (its bytes are the entry).
//
// Plain entry:     "ES2T", int32 record count, then per record: tag (length-prefixed UTF-8), byte kind
//                  (0 single value, 1 array/list, 2 dictionary), byte type code (element type for an
//                  array/list, key type for a dictionary), byte value type code (dictionaries), int32 payload
//                  length, payload (see ES2Values).
// Encrypted entry: "ES2C", 16-byte salt, 16-byte IV, then the plain entry encrypted with AES-256-CBC
//                  (PKCS7 padding) under a key derived from the password by PBKDF2 (SHA-256).
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

internal sealed class ES2Record
{
	public byte kind;
	public byte type;
	public byte valueType;
	public byte[] payload;
}

internal static class ES2Store
{
	static readonly byte[] PlainMagic = Encoding.ASCII.GetBytes("ES2T");
	static readonly byte[] CipherMagic = Encoding.ASCII.GetBytes("ES2C");
	const int SaltSize = 16;
	const int IvSize = 16;
	const int KeyIterations = 10000;

	public static ES2Settings Effective(ES2Settings settings)
	{
		return settings ?? new ES2Settings();
	}

	static void CheckPath(string path)
	{
		if (string.IsNullOrEmpty(path))
			throw new ArgumentException("Easy Save: an entry needs a path.", "path");
	}

	static string FilePath(string path)
	{
		return Path.Combine(Application.persistentDataPath, path);
	}

	// Resources.Load takes the path inside the Resources folder without its extension ("DB/ItemData.bytes" -> "DB/ItemData").
	static string ResourcePath(string path)
	{
		string extension = Path.GetExtension(path);
		return string.IsNullOrEmpty(extension) ? path : path.Substring(0, path.Length - extension.Length);
	}

	public static bool Exists(string path, ES2Settings settings)
	{
		CheckPath(path);
		switch (Effective(settings).saveLocation)
		{
			case ES2Settings.SaveLocation.PlayerPrefs:
				return PlayerPrefs.HasKey(path);
			case ES2Settings.SaveLocation.Resources:
				return UnityEngine.Resources.Load<TextAsset>(ResourcePath(path)) != null;
			default:
				return File.Exists(FilePath(path));
		}
	}

	// The entry's stored bytes, or null when there is no entry.
	public static byte[] Load(string path, ES2Settings settings)
	{
		CheckPath(path);
		switch (Effective(settings).saveLocation)
		{
			case ES2Settings.SaveLocation.PlayerPrefs:
				if (!PlayerPrefs.HasKey(path))
					return null;
				string text = PlayerPrefs.GetString(path);
				try
				{
					return Convert.FromBase64String(text);
				}
				catch (FormatException)
				{
					// Not written by ES2Writer: its bytes are kept as they are, and reading a tag from them fails.
					return Encoding.UTF8.GetBytes(text);
				}
			case ES2Settings.SaveLocation.Resources:
				TextAsset asset = UnityEngine.Resources.Load<TextAsset>(ResourcePath(path));
				if (asset == null)
					return null;
				return (byte[])asset.bytes.Clone();
			default:
				string file = FilePath(path);
				return File.Exists(file) ? File.ReadAllBytes(file) : null;
		}
	}

	public static void Store(string path, ES2Settings settings, byte[] bytes)
	{
		CheckPath(path);
		switch (Effective(settings).saveLocation)
		{
			case ES2Settings.SaveLocation.PlayerPrefs:
				PlayerPrefs.SetString(path, Convert.ToBase64String(bytes));
				break;
			case ES2Settings.SaveLocation.Resources:
				throw ReadOnly(path);
			default:
				string file = FilePath(path);
				string folder = Path.GetDirectoryName(file);
				if (!string.IsNullOrEmpty(folder))
					Directory.CreateDirectory(folder);
				File.WriteAllBytes(file, bytes);
				break;
		}
	}

	public static void Delete(string path, ES2Settings settings)
	{
		CheckPath(path);
		switch (Effective(settings).saveLocation)
		{
			case ES2Settings.SaveLocation.PlayerPrefs:
				PlayerPrefs.DeleteKey(path);
				break;
			case ES2Settings.SaveLocation.Resources:
				throw ReadOnly(path);
			default:
				string file = FilePath(path);
				if (File.Exists(file))
					File.Delete(file);
				break;
		}
	}

	public static Exception ReadOnly(string path)
	{
		return new NotSupportedException("Easy Save: the Resources folder is read only (" + path + ").");
	}

	public static byte[] Encode(Dictionary<string, ES2Record> records, ES2Settings settings)
	{
		MemoryStream stream = new MemoryStream();
		using (BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8, true))
		{
			writer.Write(PlainMagic);
			writer.Write(records.Count);
			foreach (KeyValuePair<string, ES2Record> pair in records)
			{
				writer.Write(pair.Key);
				writer.Write(pair.Value.kind);
				writer.Write(pair.Value.type);
				writer.Write(pair.Value.valueType);
				writer.Write(pair.Value.payload.Length);
				writer.Write(pair.Value.payload);
			}
		}
		byte[] plain = stream.ToArray();

		settings = Effective(settings);
		if (!settings.encrypt)
			return plain;

		byte[] salt = RandomNumberGenerator.GetBytes(SaltSize);
		using (Aes aes = Aes.Create())
		{
			aes.Key = DeriveKey(settings, salt);
			aes.GenerateIV();
			byte[] cipher = aes.EncryptCbc(plain, aes.IV, PaddingMode.PKCS7);
			byte[] bytes = new byte[CipherMagic.Length + SaltSize + IvSize + cipher.Length];
			Buffer.BlockCopy(CipherMagic, 0, bytes, 0, CipherMagic.Length);
			Buffer.BlockCopy(salt, 0, bytes, CipherMagic.Length, SaltSize);
			Buffer.BlockCopy(aes.IV, 0, bytes, CipherMagic.Length + SaltSize, IvSize);
			Buffer.BlockCopy(cipher, 0, bytes, CipherMagic.Length + SaltSize + IvSize, cipher.Length);
			return bytes;
		}
	}

	// Throws when the bytes are not an entry of this format, or their encryption does not match the settings.
	public static Dictionary<string, ES2Record> Decode(byte[] bytes, ES2Settings settings, string path)
	{
		settings = Effective(settings);
		byte[] plain = bytes;
		if (StartsWith(bytes, CipherMagic))
		{
			if (!settings.encrypt)
				throw new CryptographicException("Easy Save: '" + path + "' is encrypted, but its settings do not ask for encryption.");
			int headerSize = CipherMagic.Length + SaltSize + IvSize;
			if (bytes.Length < headerSize)
				throw Corrupt(path);
			byte[] salt = new byte[SaltSize];
			byte[] iv = new byte[IvSize];
			Buffer.BlockCopy(bytes, CipherMagic.Length, salt, 0, SaltSize);
			Buffer.BlockCopy(bytes, CipherMagic.Length + SaltSize, iv, 0, IvSize);
			using (Aes aes = Aes.Create())
			{
				aes.Key = DeriveKey(settings, salt);
				plain = aes.DecryptCbc(new ReadOnlySpan<byte>(bytes, headerSize, bytes.Length - headerSize), iv, PaddingMode.PKCS7);
			}
			if (!StartsWith(plain, PlainMagic))
				throw new CryptographicException("Easy Save: '" + path + "' could not be decrypted with the password given.");
		}
		else if (!StartsWith(bytes, PlainMagic))
		{
			throw Corrupt(path);
		}
		else if (settings.encrypt)
		{
			throw new CryptographicException("Easy Save: '" + path + "' is not encrypted, but its settings ask for encryption.");
		}

		Dictionary<string, ES2Record> records = new Dictionary<string, ES2Record>();
		try
		{
			using (BinaryReader reader = new BinaryReader(new MemoryStream(plain), Encoding.UTF8))
			{
				reader.ReadBytes(PlainMagic.Length);
				int count = reader.ReadInt32();
				for (int i = 0; i < count; i++)
				{
					string tag = reader.ReadString();
					ES2Record record = new ES2Record();
					record.kind = reader.ReadByte();
					record.type = reader.ReadByte();
					record.valueType = reader.ReadByte();
					int length = reader.ReadInt32();
					record.payload = reader.ReadBytes(length);
					if (record.payload.Length != length)
						throw Corrupt(path);
					records[tag] = record;
				}
			}
		}
		catch (EndOfStreamException)
		{
			throw Corrupt(path);
		}
		return records;
	}

	static byte[] DeriveKey(ES2Settings settings, byte[] salt)
	{
		if (string.IsNullOrEmpty(settings.encryptionPassword))
			throw new CryptographicException("Easy Save: encryption needs an encryptionPassword.");
		return Rfc2898DeriveBytes.Pbkdf2(settings.encryptionPassword, salt, KeyIterations, HashAlgorithmName.SHA256, 32);
	}

	static bool StartsWith(byte[] bytes, byte[] magic)
	{
		if (bytes == null || bytes.Length < magic.Length)
			return false;
		for (int i = 0; i < magic.Length; i++)
		{
			if (bytes[i] != magic[i])
				return false;
		}
		return true;
	}

	static Exception Corrupt(string path)
	{
		return new InvalidDataException("Easy Save: '" + path + "' is not a readable save entry.");
	}
}
