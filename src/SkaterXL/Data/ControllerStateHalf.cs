/*
 * Serializable value type that declares no fields.
 */
using System;

namespace SkaterXL.Data
{
	[Serializable]
	public struct ControllerStateHalf
	{
	}
}
