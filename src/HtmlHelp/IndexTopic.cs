using System;

namespace HtmlHelp
{
	/// <summary>
	/// A topic of an index keyword.
	/// </summary>
	public class IndexTopic
	{
		public string Title;
		/// <summary>
		/// "ms-its:", the .chm's path, "::" and the topic's path in it.
		/// </summary>
		public string URL;

		internal IndexTopic(string Title, string URL)
		{
			this.Title = Title;
			this.URL = URL;
		}
	}
}
