/// <summary>
/// The rounds of a challenge in order (the index of its league button); BANNED lies below them all.
/// </summary>
public enum League
{
	BANNED       = -1,
	Qualifying   = 0,
	QuarterFinal = 1,
	SemiFinal    = 2,
	Final        = 3,
}
