/*
 * An interface for players that declares no members.
 */
namespace SkaterXL.Multiplayer
{
	public interface IPlayer
	{
	}
}
