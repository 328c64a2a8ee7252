using System;
using System.Collections;
using HtmlHelp.ChmDecoding;

namespace HtmlHelp
{
	/// <summary>
	/// The table of contents, from the file's .hhc.
	/// </summary>
	public class TableOfContents
	{
		private ArrayList m_TOC = new ArrayList();

		internal TableOfContents(CHMFile file)
		{
			foreach (SitemapEntry entry in SitemapEntry.Read(file.ReadText(file.ContentsFile)))
				m_TOC.Add(new TOCItem(entry, file));
		}

		/// <summary>
		/// The top-level TOCItems.
		/// </summary>
		public ArrayList TOC
		{
			get { return m_TOC; }
		}
	}
}
