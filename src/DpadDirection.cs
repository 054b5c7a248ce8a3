/// <summary>
/// D-pad directions by name, with None as -1.
/// </summary>
public enum DpadDirection
{
	None = -1,
	Up = 67,
	Down = 68,
	Right = 69,
	Left = 70
}
