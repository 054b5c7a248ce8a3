/// <summary>
/// Lists six grab types by name, from Indy to Tail.
/// </summary>
public enum GrabType
{
	Indy,
	Melon,
	Mute,
	Nose,
	Stalefish,
	Tail
}
