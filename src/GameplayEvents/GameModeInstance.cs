namespace GameplayEvents
{
	public class GameModeInstance
	{
		public static GameModeInstance Current;
	}
}
