/*
 * Picks a music track for the current TeamCentralControl.Team and fades it in 0.1 s after Awake,
 * fading out other music, at most once. A team entry is used only if it matches the team and has
 * PlayOnAwake set; otherwise DefaultMusicTrack plays, and its own PlayOnAwake is not checked.
 */
using UnityEngine;

public class StartTeamMusic : MonoBehaviour
{
    [System.Serializable]
	public class TeamMusic
	{
		public Team SelectedTeam;
		public string MusicTrack;
		public float Volume;
		public float FadeSpeed;
		public float FadeOutSpeed;
		public bool PlayOnAwake;
	}
	public TeamMusic DefaultMusicTrack;
	public TeamMusic[] TeamMusicTracks;
	
	private bool mStarted = false;
	private bool mPlayDefault = false;
	
	void Awake()
	{
		
		for (int i = 0; i < TeamMusicTracks.Length; i++)
		{
			if (TeamMusicTracks[i].SelectedTeam == TeamCentralControl.Team && TeamMusicTracks[i].PlayOnAwake)
			{
				Invoke("PlayMusic", 0.1f);
				mPlayDefault = false;
				return;
			}
		}
		mPlayDefault = true;
		Invoke("PlayMusic", 0.1f);
	}
	
	public void PlayMusic()
	{
		if (!mStarted)
		{
			if (mPlayDefault == true)
			{
				EliasMusicManager.FadeInMusicAndFadeOutOthersWithSpeed(DefaultMusicTrack.MusicTrack, DefaultMusicTrack.Volume, DefaultMusicTrack.FadeSpeed, DefaultMusicTrack.FadeOutSpeed);
				mStarted = true;
			}
			else
			{
				// If several entries match the team, each is started in turn and each start fades
				// out the one before it, so the last match in the array is the one left playing.
				for (int i = 0; i < TeamMusicTracks.Length; i++)
				{
					if (TeamMusicTracks[i].SelectedTeam == TeamCentralControl.Team)
					{
						EliasMusicManager.FadeInMusicAndFadeOutOthersWithSpeed(TeamMusicTracks[i].MusicTrack, TeamMusicTracks[i].Volume, TeamMusicTracks[i].FadeSpeed, TeamMusicTracks[i].FadeOutSpeed);
						mStarted = true;
					}
				}
			}
		}
	}
}
