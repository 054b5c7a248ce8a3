/*
 * Converts camera states and string lists to and from byte buffers. Readers take a shared offset
 * by reference and move it past what they read, so reads must follow the order of the writes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace SkaterXL.Data
{
	// Little-endian layout: floats and ints as 4 bytes, strings as a byte count and UTF-8 bytes.
	public static class ByteUtility
	{
		public static byte[] GetBytes(CameraState state)
		{
			List<byte> bytes = new List<byte>(32);
			// Eight floats, 32 bytes in all: position xyz, rotation xyzw, then field of view.
			AddFloats(bytes, state.position.x, state.position.y, state.position.z, state.rotation.x, state.rotation.y, state.rotation.z, state.rotation.w, state.fov);
			return bytes.ToArray();
		}

		public static CameraState ReadCameraState(byte[] data, ref int offset)
		{
			// C# evaluates arguments left to right, so these reads follow the written order.
			Vector3 position = new Vector3(ReadFloat(data, ref offset), ReadFloat(data, ref offset), ReadFloat(data, ref offset));
			Quaternion rotation = new Quaternion(ReadFloat(data, ref offset), ReadFloat(data, ref offset), ReadFloat(data, ref offset), ReadFloat(data, ref offset));
			return new CameraState(position, rotation, ReadFloat(data, ref offset));
		}

		public static void AddStringArrayData(ref List<byte> result, List<string> strings)
		{
			result.AddRange(BitConverter.GetBytes(strings.Count));
			foreach (string s in strings)
			{
				byte[] b = Encoding.UTF8.GetBytes(s);
				// The prefix counts UTF-8 bytes, not characters, so "é" writes a length of 2.
				result.AddRange(BitConverter.GetBytes(b.Length));
				result.AddRange(b);
			}
		}

		public static List<string> ReadStringArray(byte[] data, ref int offset)
		{
			// An empty list was written as just its zero count, 4 bytes.
			int count = ReadInt(data, ref offset);
			List<string> strings = new List<string>(count);
			for (int i = 0; i < count; i++)
			{
				int length = ReadInt(data, ref offset);
				strings.Add(Encoding.UTF8.GetString(data, offset, length));
				offset += length;
			}
			return strings;
		}

		private static void AddFloats(List<byte> bytes, params float[] values)
		{
			foreach (float v in values)
			{
				bytes.AddRange(BitConverter.GetBytes(v));
			}
		}

		private static float ReadFloat(byte[] data, ref int offset)
		{
			float v = BitConverter.ToSingle(data, offset);
			offset += 4;
			return v;
		}

		private static int ReadInt(byte[] data, ref int offset)
		{
			int v = BitConverter.ToInt32(data, offset);
			offset += 4;
			return v;
		}
	}
}
