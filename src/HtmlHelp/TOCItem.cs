using System;
using System.Collections;
using System.Windows.Forms;
using HtmlHelp.ChmDecoding;

namespace HtmlHelp
{
	/// <summary>
	/// An entry of the table of contents.
	/// </summary>
	public class TOCItem
	{
		public string Name = "";
		/// <summary>
		/// The topic's path in the .chm, with a leading "/"; "" when the entry has no topic.
		/// </summary>
		public string Local = "";
		/// <summary>
		/// "ms-its:", the .chm's path, "::" and Local; "" when the entry has no topic.
		/// </summary>
		public string Url = "";
		public ArrayList Children = new ArrayList();
		public TOCItem Next = null;
		public TOCItem Prev = null;
		public TreeNode treeNode = null;

		internal TOCItem(SitemapEntry entry, CHMFile file)
		{
			Name = entry.Param("Name");
			string local = entry.Param("Local");
			if (local != "")
			{
				Url = file.TopicUrl(local);
				Local = Url.Substring(Url.IndexOf("::") + 2);
			}
			foreach (SitemapEntry child in entry.Children)
				Children.Add(new TOCItem(child, file));
		}
	}
}
