/*
 * Two-value enum of a skater's stance: Regular or Goofy.
 */
namespace SkaterXL.Core
{
	public enum Stance
	{
		Regular,
		Goofy
	}
}
