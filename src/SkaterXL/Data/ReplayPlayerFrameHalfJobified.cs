/*
 * Packs one recorded player frame into a fixed-size byte record on a thread-pool task, and unpacks
 * such records again. The constructor works out the size and starts the task, and
 * CompleteSerializeJob waits for the bytes. The task reads the frame while it runs, so the frame
 * should stay unchanged until the bytes are taken. A deserialized instance holds a copy of its
 * source bytes as a completed task, so completing it returns those bytes without encoding them
 * again.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace SkaterXL.Data
{
	// A frame whose bytes are written on a worker thread. Layout: int total length, float time, double server time,
	// int transform count, ground position xyz and rotation xyzw, pin xyz, camera state (as ByteUtility), then per
	// transform position xyz and rotation xyzw as halves.
	public class ReplayPlayerFrameHalfJobified
	{
		public ReplayPlayerFrameHalf frame;
		public int dataLength;
		private Task<byte[]> serializeJob;

		public ReplayPlayerFrameHalfJobified(ReplayPlayerFrameHalf frame)
		{
			this.frame = frame;
			// The fixed part is 92 bytes: 20 for length, time, server time and count, 40 for
			// ground and pin, and 32 for the camera. Each transform adds seven 2-byte halves, so
			// twenty transforms give 92 + 280 = 372.
			dataLength = 92 + frame.positions.Length * 14;
			// The length is computed before the task starts, so the buffer is sized for the
			// transform count at construction.
			serializeJob = Task.Run(() => Serialize(frame, dataLength));
		}

		private ReplayPlayerFrameHalfJobified()
		{
		}

		public byte[] CompleteSerializeJob()
		{
			// Blocks until the worker finishes. An exception thrown in Serialize comes back here
			// wrapped in an AggregateException.
			return serializeJob.Result;
		}

		private static byte[] Serialize(ReplayPlayerFrameHalf frame, int length)
		{
			byte[] data = new byte[length];
			int o = 0;
			Write(data, ref o, BitConverter.GetBytes(length));
			Write(data, ref o, BitConverter.GetBytes(frame.time));
			Write(data, ref o, BitConverter.GetBytes(frame.serverTime));
			Write(data, ref o, BitConverter.GetBytes(frame.positions.Length));
			Vector3 g = frame.groundPosition, pin = frame.pinPosition;
			Quaternion gr = frame.groundRotation;
			foreach (float v in new[] { g.x, g.y, g.z, gr.x, gr.y, gr.z, gr.w, pin.x, pin.y, pin.z })
			{
				Write(data, ref o, BitConverter.GetBytes(v));
			}
			Write(data, ref o, ByteUtility.GetBytes(frame.camera));
			for (int i = 0; i < frame.positions.Length; i++)
			{
				Vector3 p = frame.positions[i];
				Quaternion r = frame.rotations[i];
				foreach (float v in new[] { p.x, p.y, p.z, r.x, r.y, r.z, r.w })
				{
					// Narrowing to Half keeps about three significant digits, and values past
					// 65504 become infinity.
					Write(data, ref o, BitConverter.GetBytes((Half)v));
				}
			}
			return data;
		}

		private static void Write(byte[] data, ref int offset, byte[] bytes)
		{
			Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
			offset += bytes.Length;
		}

		public static ReplayPlayerFrameHalfJobified DeserializeJobified(byte[] data, int offset)
		{
			ReplayPlayerFrameHalf frame = new ReplayPlayerFrameHalf();
			// Every field is read at a fixed offset from the record's start. The stored length
			// only sizes the byte copy at the end.
			int length = BitConverter.ToInt32(data, offset);
			frame.time = BitConverter.ToSingle(data, offset + 4);
			frame.serverTime = BitConverter.ToDouble(data, offset + 8);
			int count = BitConverter.ToInt32(data, offset + 16);
			frame.positions = new Vector3[count];
			frame.rotations = new Quaternion[count];
			int o = offset + 20;
			float F(int k) => BitConverter.ToSingle(data, o + k * 4);
			frame.groundPosition = new Vector3(F(0), F(1), F(2));
			frame.groundRotation = new Quaternion(F(3), F(4), F(5), F(6));
			frame.pinPosition = new Vector3(F(7), F(8), F(9));
			// Skips the ten floats read through F, leaving o at the camera state; ReadCameraState
			// then moves it forward by 32.
			o += 40;
			frame.camera = ByteUtility.ReadCameraState(data, ref o);
			for (int i = 0; i < count; i++, o += 14)
			{
				float H(int k) => (float)BitConverter.ToHalf(data, o + k * 2);
				frame.positions[i] = new Vector3(H(0), H(1), H(2));
				frame.rotations[i] = new Quaternion(H(3), H(4), H(5), H(6));
			}
			// Copies the record's bytes, so later changes to data do not reach the returned
			// instance.
			return new ReplayPlayerFrameHalfJobified() { frame = frame, dataLength = length, serializeJob = Task.FromResult(data.AsSpan(offset, length).ToArray()) };
		}
	}
}
