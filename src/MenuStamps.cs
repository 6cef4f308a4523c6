/// <summary>
/// The stamps placed on challenge cards (the first four) and player cards (LOCKED, READY).
/// </summary>
public enum MenuStamps
{
	CURRENTLY_QUALIFIED,
	CURRENT_TOP_SCORE,
	QUALIFIED,
	WINNER,
	LOCKED,
	READY,
}
