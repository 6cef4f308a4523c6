using System;

/// <summary>
/// The languages a team's build ships, set per team in TeamData.
/// </summary>
[Serializable]
public class AvailableLanguage
{
	public bool English;
	public bool French;
	public bool Portuguese;
	public bool Spanish;
	public bool Catalan;
	public bool Italian;

	public int NumberOfUsedLanguages
	{
		get
		{
			int count = 0;
			bool[] used = { English, French, Portuguese, Spanish, Catalan, Italian };
			for( int i = 0; i < used.Length; i++)
			{
				if( used[i])
				{
					count++;
				}
			}
			return count;
		}
	}
}
