// Stand-in for the Photon client library (ExitGames.Client.Photon): Protocol's big-endian
// writing and reading of int and float values in a byte array at a moving offset.
using System;

namespace ExitGames.Client.Photon
{
	public class Protocol
	{
		public static void Serialize(int value, byte[] target, ref int targetOffset)
		{
			target[targetOffset++] = (byte)(value >> 24);
			target[targetOffset++] = (byte)(value >> 16);
			target[targetOffset++] = (byte)(value >> 8);
			target[targetOffset++] = (byte)value;
		}

		public static void Serialize(float value, byte[] target, ref int targetOffset)
		{
			Serialize(BitConverter.SingleToInt32Bits(value), target, ref targetOffset);
		}

		public static void Deserialize(out int value, byte[] source, ref int offset)
		{
			value = (source[offset] << 24) | (source[offset + 1] << 16) | (source[offset + 2] << 8) | source[offset + 3];
			offset += 4;
		}

		public static void Deserialize(out float value, byte[] source, ref int offset)
		{
			int bits;
			Deserialize(out bits, source, ref offset);
			value = BitConverter.Int32BitsToSingle(bits);
		}
	}
}
