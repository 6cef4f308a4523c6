/// <summary>
/// The club a build is made for; the value indexes per-team arrays such as
/// SocialManager.mFacebookShareArrays.
/// </summary>
public enum Team
{
	NONE,
	MELBEBEX,
	SLALRITO,
	CELTICFC,
	FCMITAFEN,
	NORDAZAFC,
	ACMILAN,
	ASROMA
}
