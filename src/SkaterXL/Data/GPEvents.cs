/*
 * Gameplay event records, each stamped with Time.time when created. Bail and respawn events carry
 * only that time. A push adds a mongoPush flag, and a jump adds position, velocity, pop details
 * and a time given by the caller.
 */
using UnityEngine;

namespace SkaterXL.Data
{
	public abstract class GPEvent
	{
		public float time;

		protected GPEvent()
		{
			time = Time.time;
		}
	}

	public class BailEvent : GPEvent
	{
	}

	public class RespawnEvent : GPEvent
	{
	}

	public class PushEvent : GPEvent
	{
		public bool mongoPush;

		public PushEvent(bool mongoPush)
		{
			this.mongoPush = mongoPush;
		}
	}

	public enum PopType
	{
		None
	}

	public class JumpEvent : GPEvent
	{
		public Vector3 position;
		public bool isSwitch;
		public PopType popType;
		public bool backwards;
		public Vector3 velocity;
		public float popForce;

		public JumpEvent(float time, Vector3 position, bool isSwitch, PopType popType, bool backwards, Vector3 velocity, float popForce)
		{
			// Replaces the Time.time stamp that the base constructor set with the given time.
			this.time = time;
			this.position = position;
			this.isSwitch = isSwitch;
			this.popType = popType;
			this.backwards = backwards;
			this.velocity = velocity;
			this.popForce = popForce;
		}
	}
}
