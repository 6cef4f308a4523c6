/// <summary>
/// What a challenge card offers: UNAVAILABLE (the default) until it starts, AVAILABLE to play,
/// CAN_UNLOCK / CANNOT_UNLOCK while its prerequisite is not bought, HALL_OF_FAME once shown as ended.
/// </summary>
public enum ChallengeAvailability
{
	UNAVAILABLE,
	AVAILABLE,
	CAN_UNLOCK,
	CANNOT_UNLOCK,
	HALL_OF_FAME,
}
