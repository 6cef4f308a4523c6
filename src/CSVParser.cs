using UnityEngine;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Reads language tables: one "KEY,text" entry per line; a text holding commas or quotes is put in
/// double quotes, with "" for a quote. The game ships one table per language as the Resources
/// text file Languages/&lt;Language&gt; (e.g. Languages/English), each holding LanguageInUse.
/// </summary>
public class CSVParser
{
	public static Dictionary<string, string> Load(string language)
	{
		TextAsset asset = Resources.Load("Languages/" + language) as TextAsset;
		return parseLanguage(asset.text);
	}

	public static Dictionary<string, string> parseLanguage(string text)
	{
		Dictionary<string, string> table = new Dictionary<string, string>();
		string[] lines = text.Split('\n');

		for( int i = 0; i < lines.Length; i++)
		{
			string line = lines[i].TrimEnd('\r');
			int comma = line.IndexOf(',');
			if( comma < 1)
			{
				continue;
			}
			table[line.Substring(0, comma).Trim()] = ReadValue(line.Substring(comma + 1));
		}

		return table;
	}

	static string ReadValue(string value)
	{
		if( !value.StartsWith("\""))
		{
			return value;
		}

		StringBuilder result = new StringBuilder();
		for( int i = 1; i < value.Length; i++)
		{
			if( value[i] == '"')
			{
				if( i + 1 < value.Length && value[i + 1] == '"')
				{
					i++;
				}
				else
				{
					break;
				}
			}
			result.Append(value[i]);
		}
		return result.ToString();
	}
}
