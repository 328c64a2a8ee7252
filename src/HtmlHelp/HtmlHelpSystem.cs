using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using HtmlHelp.ChmDecoding;

namespace HtmlHelp
{
	/// <summary>
	/// A .chm file with its contents, index and full-text search.
	/// </summary>
	public class HtmlHelpSystem
	{
		private static Regex s_Title = new Regex(@"<title[^>]*>(.*?)</title\s*>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
		private static Regex s_Tag = new Regex(@"<[^>]*>");

		private CHMFile m_BaseStream = null;
		private TableOfContents m_TableOfContents = null;
		private Index m_Index = null;

		public void OpenFile(string chmFile)
		{
			m_BaseStream = new CHMFile(chmFile);
			m_TableOfContents = new TableOfContents(m_BaseStream);
			m_Index = new Index(m_BaseStream);
		}

		public CHMFile BaseStream
		{
			get { return m_BaseStream; }
		}

		public TableOfContents TableOfContents
		{
			get { return m_TableOfContents; }
		}

		public Index Index
		{
			get { return m_Index; }
		}

		public bool HasTableOfContents
		{
			get { return m_TableOfContents.TOC.Count > 0; }
		}

		public bool HasKLinks
		{
			get { return m_Index.KLinks.Count > 0; }
		}

		public bool HasALinks
		{
			get { return m_Index.ALinks.Count > 0; }
		}

		public bool HasIndex
		{
			get { return HasKLinks || HasALinks; }
		}

		/// <summary>
		/// Whether the file was compiled with full-text search.
		/// </summary>
		public bool FullTextSearch
		{
			get { return m_BaseStream.FullTextSearch; }
		}

		/// <summary>
		/// The HTML pages that hold each word of text: as a whole word ignoring case, or with
		/// partialMatches as part of a word; with titlesOnly, in the page's title. At most
		/// maxResults rows of Title, Location (the .chm's path), Rating (how often the words occur)
		/// and Url.
		/// </summary>
		public DataTable PerformSearch(string text, int maxResults, bool partialMatches, bool titlesOnly)
		{
			DataTable hits = new DataTable("Results");
			hits.Columns.Add("Title", typeof(string));
			hits.Columns.Add("Location", typeof(string));
			hits.Columns.Add("Rating", typeof(int));
			hits.Columns.Add("Url", typeof(string));

			ArrayList patterns = new ArrayList();
			foreach (string word in text.Split(' ', '\t'))
				if (word != "")
					patterns.Add(partialMatches ? Regex.Escape(word) : @"(?<!\w)" + Regex.Escape(word) + @"(?!\w)");

			foreach (string file in m_BaseStream.Files)
			{
				if (hits.Rows.Count >= maxResults)
					break;
				string lower = file.ToLower();
				if (!lower.EndsWith(".htm") && !lower.EndsWith(".html"))
					continue;
				string html = m_BaseStream.ReadText(file);
				Match title = s_Title.Match(html);
				string searched = WebUtility.HtmlDecode(s_Tag.Replace(titlesOnly ? title.Groups[1].Value : html, " "));

				int rating = 0;
				bool hit = patterns.Count > 0;
				foreach (string pattern in patterns)
				{
					int count = Regex.Matches(searched, pattern, RegexOptions.IgnoreCase).Count;
					hit = hit && (count > 0);
					rating += count;
				}
				if (hit)
					hits.Rows.Add(new object[] { title.Success ? WebUtility.HtmlDecode(title.Groups[1].Value).Trim() : Path.GetFileName(file), m_BaseStream.CHMFileName, rating, m_BaseStream.TopicUrl(file) });
			}
			return hits;
		}
	}
}
