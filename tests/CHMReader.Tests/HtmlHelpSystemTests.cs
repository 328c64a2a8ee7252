/*
 * Exercises HtmlHelpSystem on the sample file with no forms. It covers page extraction into a temp
 * folder, splitting of ms-its URLs, full-text search, and the contents and keyword index. xUnit
 * builds a new instance per test, so each test opens the file afresh and gets its own GUID-named
 * folder under the system temp path.
 */
using System;
using System.Data;
using System.IO;
using HtmlHelp;
using Xunit;

namespace CHMReader.Tests
{
	public class HtmlHelpSystemTests
	{
		private HtmlHelpSystem m_Chm = new HtmlHelpSystem();
		/// <summary>
		/// A fresh GUID folder keeps one test's copied files out of another's paths.
		/// </summary>
		private string m_TempDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

		public HtmlHelpSystemTests()
		{
			m_Chm.OpenFile(Sample.Path);
		}

		private string Page(string url)
		{
			// Returns the page HTML after copying its files into m_TempDir; for a topic that
			// cannot be found the text starts with #.
			return m_Chm.BaseStream.GetHTMLAndFiles(m_TempDir, url);
		}

		private string Titles(string text, bool partialMatches, bool titlesOnly)
		{
			// 500 caps the hit count; each title is followed by a semicolon, so no hits gives an
			// empty string.
			DataTable hits = m_Chm.PerformSearch(text, 500, partialMatches, titlesOnly);
			string titles = "";
			foreach (DataRow hit in hits.Rows)
				titles += hit["Title"] + ";";
			return titles;
		}

		[Fact]
		public void APageComesWithItsImageCopied()
		{
			// The image src is rewritten to the absolute path of its copy, whose first byte 0x89
			// begins the PNG signature.
			string html = Page("ms-its:" + Sample.Path + "::/guide/usage.htm#top");
			string copy = Path.Combine(m_TempDir, "shot.png");
			Assert.Contains("<title>Usage</title>", html);
			Assert.Contains("src=\"" + copy + "\"", html);
			Assert.Equal(0x89, File.ReadAllBytes(copy)[0]);
		}

		[Fact]
		public void LinksAsPagesWriteThemFindTheirPage()
		{
			// Links without ms-its resolve inside the open file: usage.htm alone finds
			// guide/usage.htm, ../ stops at the root, and a leading slash or anchor is accepted.
			Assert.Contains("<title>Usage</title>", Page("guide/usage.htm"));
			Assert.Contains("<title>Usage</title>", Page("usage.htm"));
			Assert.Contains("<title>Introduction</title>", Page("../intro.htm"));
			Assert.Contains("<title>Introduction</title>", Page("/intro.htm#x"));
			// A page that says it is UTF-8 is decoded so.
			Assert.Contains("Café", Page("colors.htm"));
		}

		[Fact]
		public void AMissingTopicGivesAMessage()
		{
			string missing = Page("ms-its:" + Sample.Path + "::/missing.htm");
			Assert.StartsWith("#", missing);
			Assert.Contains("/missing.htm", missing);
			// A link that is only an anchor also gives a # message rather than a page.
			Assert.StartsWith("#", Page("#green"));
		}

		[Fact]
		public void GetCHMPartsSplitsOnlyMsItsUrls()
		{
			string chmFile = "";
			string topic = "";
			string anchor = "";
			// Only a URL with the ms-its: prefix and :: separator is split; the topic keeps its
			// leading slash and the anchor drops its #.
			Assert.True(m_Chm.BaseStream.GetCHMParts(@"ms-its:\a\b.chm::/x/y.htm#z", ref chmFile, ref topic, ref anchor));
			Assert.Equal(@"\a\b.chm", chmFile);
			Assert.Equal("/x/y.htm", topic);
			Assert.Equal("z", anchor);
			Assert.False(m_Chm.BaseStream.GetCHMParts("x/y.htm#z", ref chmFile, ref topic, ref anchor));
		}

		[Fact]
		public void SearchMatchesWholeWordsPartsOrTitles()
		{
			// Whole-word search ignores case, partial matching adds Introduction, and titles-only
			// finds Colors by its title. Two words, or a blank query, give no hits here, and a
			// limit of 1 trims the two partial hits to one row.
			Assert.Equal("Colors;", Titles("COLOR", false, false));
			Assert.Equal("Colors;Introduction;", Titles("color", true, false));
			Assert.Equal("Colors;", Titles("colors", false, true));
			Assert.Equal("", Titles("color usage", false, false));
			Assert.Equal("", Titles(" ", true, false));
			Assert.Single(m_Chm.PerformSearch("color", 1, true, false).Rows);
		}

		[Fact]
		public void ContentsAndIndexKeepTheFilesEntries()
		{
			// A child's Url is built as ms-its:, the file path, ::, its Local and the anchor,
			// while the third top entry has an empty Url. The sample has keyword links only, in
			// the order reading, Colors, then an indented subentry, with Hues at position 4 as a
			// see-also to Colors with no topics.
			TOCItem introduction = (TOCItem) m_Chm.TableOfContents.TOC[0];
			TOCItem colors = (TOCItem) introduction.Children[0];
			TOCItem appendix = (TOCItem) m_Chm.TableOfContents.TOC[2];
			Assert.Equal("/colors.htm", colors.Local);
			Assert.Equal("ms-its:" + Sample.Path + "::/colors.htm#green", ((TOCItem) colors.Children[0]).Url);
			Assert.Equal("", appendix.Url);
			Assert.Empty(m_Chm.Index.ALinks);

			IndexItem reading = (IndexItem) m_Chm.Index.KLinks[0];
			Assert.Equal("reading", reading.KeyWord);
			Assert.Equal("Usage", ((IndexTopic) reading.Topics[0]).Title);
			Assert.Equal("Introduction", ((IndexTopic) reading.Topics[1]).Title);
			IndexItem colorsKeyword = (IndexItem) m_Chm.Index.KLinks[1];
			Assert.Equal("Colors", ((IndexTopic) colorsKeyword.Topics[0]).Title);
			Assert.Equal(1, ((IndexItem) m_Chm.Index.KLinks[2]).Indent);
			IndexItem hues = (IndexItem) m_Chm.Index.KLinks[4];
			Assert.True(hues.IsSeeAlso);
			Assert.Equal("Colors", hues.SeeAlso[0]);
			Assert.Empty(hues.Topics);
		}
	}
}
