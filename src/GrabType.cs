public enum GrabType
{
	None,
	Indy,
	Melon,
	Mute,
	Nose,
	Stalefish,
	Tail
}
