using System;
using System.Collections;
using HtmlHelp.ChmDecoding;

namespace HtmlHelp
{
	/// <summary>
	/// The index: keyword links from the file's .hhk, and associative links.
	/// </summary>
	public class Index
	{
		private ArrayList m_KLinks = new ArrayList();
		private ArrayList m_ALinks = new ArrayList();

		/// <summary>
		/// The .hhk holds no associative links, so ALinks stays empty.
		/// </summary>
		internal Index(CHMFile file)
		{
			AddItems(SitemapEntry.Read(file.ReadText(file.IndexFile)), null, 0, file);
		}

		private void AddItems(ArrayList entries, IndexItem parent, int indent, CHMFile file)
		{
			foreach (SitemapEntry entry in entries)
			{
				IndexItem item = new IndexItem(entry, parent, indent, file);
				m_KLinks.Add(item);
				AddItems(entry.Children, item, indent + 1, file);
			}
		}

		/// <summary>
		/// The IndexItems of the keyword links, in the file's order.
		/// </summary>
		public ArrayList KLinks
		{
			get { return m_KLinks; }
		}

		public ArrayList ALinks
		{
			get { return m_ALinks; }
		}
	}
}
