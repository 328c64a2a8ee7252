namespace HtmlHelp
{
	/// <summary>
	/// Values count up from the explicit zero, so AssiciativeLinks is 1.
	/// </summary>
	public enum IndexType 
	{
		KeywordLink = 0,	//keyword - link
		AssiciativeLinks
	}
}
