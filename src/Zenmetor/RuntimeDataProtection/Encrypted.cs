using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace Zenmetor.RuntimeDataProtection
{
	/// <summary>
	/// A value kept obscured in memory: its bytes are stored XORed with a random key drawn for each
	/// instance, so a memory scan does not find the plain number. Converts to and from T.
	/// Serialized, so a copy of the config that holds it (Instantiate) keeps the value.
	/// </summary>
	[Serializable]
	public class Encrypted<T> where T : struct
	{
		[UnityEngine.SerializeField]
		private byte[] _key;
		[UnityEngine.SerializeField]
		private byte[] _data;

		public Encrypted(T value)
		{
			int size = Unsafe.SizeOf<T>();
			_key = new byte[size];
			RandomNumberGenerator.Fill(_key);
			_data = new byte[size];
			MemoryMarshal.Write(_data, in value);
			for (int i = 0; i < size; i++)
			{
				_data[i] ^= _key[i];
			}
		}

		private T Value
		{
			get
			{
				byte[] plain = new byte[_data.Length];
				for (int i = 0; i < plain.Length; i++)
				{
					plain[i] = (byte)(_data[i] ^ _key[i]);
				}
				return MemoryMarshal.Read<T>(plain);
			}
		}

		public static implicit operator Encrypted<T>(T value)
		{
			return new Encrypted<T>(value);
		}

		public static implicit operator T(Encrypted<T> encrypted)
		{
			return encrypted.Value;
		}
	}
}
