using System;

/// <summary>
/// A Facebook share: its id, the address of its text file, and the fields filled from that file.
/// </summary>
[Serializable]
public class FeedShare
{
	public string id;
	public string location;
	public string imagepath;
	public string link;
	public string linkname;
	public string message;
	public string caption;
}
