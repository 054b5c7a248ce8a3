/*
 * Layer indices and their bit masks: level is 257, ground 4353.
 */
namespace SkaterXL.Core
{
	public static class LayerUtility
	{
		public const int Default = 0;
		public const int Ground = 8;
		public const int Grindable = 12;

		public static int LevelMask => 1 << Default | 1 << Ground;
		public static int GroundMask => LevelMask | 1 << Grindable;
	}
}
