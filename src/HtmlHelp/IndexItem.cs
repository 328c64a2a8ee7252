using System;
using System.Collections;
using HtmlHelp.ChmDecoding;

namespace HtmlHelp
{
	/// <summary>
	/// A keyword of the index.
	/// </summary>
	public class IndexItem : IComparable
	{
		public string KeyWord = null;
		/// <summary>
		/// 0 for a top-level keyword, 1 more for each level below it.
		/// </summary>
		public int Indent;
		public ArrayList Topics = new ArrayList();
		public bool IsSeeAlso = false;
		/// <summary>
		/// The keyword that a see-also entry leads to.
		/// </summary>
		public string[] SeeAlso = null;
		private IndexItem m_Parent;

		/// <summary>
		/// The first "Name" is the keyword, each further "Name" titles the topic of the "Local"
		/// after it, and a "Local" with no name of its own is titled with the keyword.
		/// </summary>
		internal IndexItem(SitemapEntry entry, IndexItem parent, int indent, CHMFile file)
		{
			m_Parent = parent;
			Indent = indent;
			string title = null;
			for (int i = 0; i < entry.Names.Count; i++)
			{
				string name = ((string) entry.Names[i]).ToLower();
				string value = (string) entry.Values[i];
				if ((name == "name") && (KeyWord == null))
					KeyWord = value;
				else if (name == "name")
					title = value;
				else if (name == "local")
				{
					Topics.Add(new IndexTopic(title == null ? KeyWord : title, file.TopicUrl(value)));
					title = null;
				}
				else if (name == "see also")
				{
					IsSeeAlso = true;
					SeeAlso = new string[] { value };
				}
			}
		}

		/// <summary>
		/// The keywords from the top level down to this one.
		/// </summary>
		private ArrayList KeyWordPath()
		{
			ArrayList path = (m_Parent == null) ? new ArrayList() : m_Parent.KeyWordPath();
			path.Add(KeyWord);
			return path;
		}

		/// <summary>
		/// Orders by the keyword under its parents' keywords, ignoring case, so that a
		/// sub-keyword stays under its parent.
		/// </summary>
		public int CompareTo(object obj)
		{
			ArrayList mine = KeyWordPath();
			ArrayList other = ((IndexItem) obj).KeyWordPath();
			for (int i = 0; (i < mine.Count) && (i < other.Count); i++)
			{
				int result = String.Compare((string) mine[i], (string) other[i], true);
				if (result != 0)
					return result;
			}
			return mine.Count - other.Count;
		}
	}
}
