/*
 * Keeps an int only in transformed form beside a checksum of that form. Reads and writes of value
 * go through Decode and Encode, which both recheck the checksum and throw CryptException on a
 * mismatch, so any edit that breaks the checksum surfaces on the next access.
 */
using System;

using UnityEngine;

class CryptException : Exception
{
};

abstract class CryptValue<T>
{
	abstract public T valueForDisplay {
		get;
	}
	
	public T value {
		get {
			return Decode ();
		}
		set {
			Encode (value);
		}
	}

	protected CryptValue ()
	{
	}

	protected abstract T Decode ();

	protected abstract void Encode (T value);
}

class IntCryptValue : CryptValue<int>
{
	public IntCryptValue ()
	{
		_v4 = -1434359246;
		// Encode checks the checksum before writing, so the checksum must already match _v4 here.
		_v1 = CalcCheckSum (_v4);
		Encode (0);
	}

	public IntCryptValue (int value)
	{
		_v4 = -1434359246;
		_v1 = CalcCheckSum (_v4);
		Encode (value);
	}

	public override int valueForDisplay {
		get {
			// Applies the same inverse as Decode but skips the checksum check, so it never throws.
			return (_v4 ^ (int)628046587) + 1880207159;
		}
	}

	protected override int Decode ()
	{
		int tmp = CalcCheckSum (_v4);
		if (tmp != _v1) {
			throw new CryptException ();
		}
		return (_v4 ^ (int)628046587) + 1880207159;
	}

	protected override void Encode (int value)
	{
		int tmp = CalcCheckSum (_v4);
		if (tmp != _v1) {
			throw new CryptException ();
		}
		_v4 = value - (int)1880207159 ^ (int)628046587;
		_v1 = CalcCheckSum (_v4);
		_v2 = value + (int)(UnityEngine.Random.value * (float)8388607);
		_v3 = value * (int)111;
	}

	private int _v1;
	private int _v2;
	private int _v3;
	private int _v4;
	
	int CalcCheckSum (int value)
	{
		return ((((value >> 16) & 65535) + (value & 65535))) * 37 | (value << 12);
	}
};
