/*
 * Drives the CHMReader main form on the sample file through its tabs, contents tree, index list
 * and search, reading its controls by name through Sample.Field. xUnit builds a new instance for
 * each test, so each test gets its own shown form, and Dispose ends it. Page views opened by a
 * selection are watched by a 300 ms Windows Forms timer. Its ReadPage handler records each visible
 * HTMLView's title, then presses Next (or follows m_Link) in the first view and closes any later
 * one. The assertions expect those views to have been handled by the time the selecting call
 * returns.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace CHMReader.Tests
{
	public class CHMReaderTests : IDisposable
	{
		private CHMReader m_Form;
		/// <summary>
		/// The title of each page view that the timer saw, in order.
		/// </summary>
		private ArrayList m_Pages = new ArrayList();
		/// <summary>
		/// Whether the Next menu item was enabled in the latest view ReadPage saw; it stays false
		/// if no view appeared.
		/// </summary>
		private bool m_NavEnabled = false;
		/// <summary>
		/// The link that the first page view follows instead of pressing >; null presses >.
		/// </summary>
		private string m_Link = null;

		public CHMReaderTests()
		{
			// The sample path is passed as the argument list, and the tests read a loaded form
			// right after Show with no File > Open step.
			m_Form = new CHMReader(new string[] { Sample.Path });
			m_Form.Show();
		}

		public void Dispose()
		{
			m_Form.Dispose();
		}

		private object Field(string name)
		{
			return Sample.Field(m_Form, name);
		}

		[Fact]
		public void OpeningTheSampleFillsTheTabsTreeAndIndex()
		{
			TabControl tabs = (TabControl) Field("tabControl1");
			Assert.Equal(3, tabs.TabPages.Count);
			Assert.Equal("Contents", tabs.TabPages[0].Text);
			Assert.Equal("Index", tabs.TabPages[1].Text);
			Assert.Equal("Search", tabs.TabPages[2].Text);

			TreeView tree = (TreeView) Field("tvContents");
			Assert.Equal(3, tree.Nodes.Count);
			TreeNode colors = tree.Nodes[0].Nodes[0];
			Assert.Equal("Introduction", tree.Nodes[0].Text);
			Assert.Equal("Colors", colors.Text);
			Assert.Equal("Green", colors.Nodes[0].Text);
			Assert.Equal("Red", tree.Nodes[2].Nodes[0].Text);
			// Both the first top-level node and its Colors child must already be expanded after
			// loading.
			Assert.True(tree.Nodes[0].IsExpanded && colors.IsExpanded);

			// Sub-keywords are listed under their keyword with three leading spaces, and top-level
			// keywords come in the order shown.
			tabs.SelectedIndex = 1;
			ListBox index = (ListBox) Field("lbIndex");
			Assert.Equal(new object[] { "Colors", "   green", "   red", "Hues", "Introduction", "reading" }, new ArrayList(index.Items).ToArray());
		}

		[Fact]
		public void SearchListsTheHitsAndTheirCount()
		{
			((TabControl) Field("tabControl1")).SelectedIndex = 2;
			((TextBox) Field("txtSearch")).Text = "color";
			((CheckBox) Field("cbParital")).Checked = true;
			((Button) Field("btnSearch")).PerformClick();

			// With partial matching on, "color" hits two topics; each row carries the title, the
			// file name and a third column that reads 5 for Colors.
			ListView hits = (ListView) Field("lvSearch");
			Assert.Equal("2 Result(s)", ((Label) Field("lbResults")).Text);
			Assert.Equal("Colors", hits.Items[0].Text);
			Assert.Equal("sample.chm", hits.Items[0].SubItems[1].Text);
			Assert.Equal("5", hits.Items[0].SubItems[2].Text);
			Assert.Equal("Introduction", hits.Items[1].Text);
		}

		/// <summary>
		/// Opens the file as File > Open does.
		/// </summary>
		private void OpenFile(string path)
		{
			// OpenCHMFile is private and takes a FileInfo; if it is renamed or its parameters
			// change, GetMethod returns null and the call throws NullReferenceException.
			typeof(CHMReader).GetMethod("OpenCHMFile", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(m_Form, new object[] { new FileInfo(path) });
		}

		private Timer StartReadingPages()
		{
			// A Windows Forms timer ticks on the UI thread while messages are pumped, so ReadPage
			// can touch forms directly; each caller stops it once the selection returns.
			Timer timer = new Timer();
			timer.Interval = 300;
			timer.Tick += new EventHandler(ReadPage);
			timer.Start();
			return timer;
		}

		[Fact]
		public void SelectingAContentsEntryOpensItsPage()
		{
			Timer timer = StartReadingPages();
			TreeView tree = (TreeView) Field("tvContents");
			tree.SelectedNode = tree.Nodes[0].Nodes[0];
			timer.Stop();

			// Selecting Colors opens its view, Next in it opens Green, and ReadPage closes that;
			// the page file is expected to hold Green's text at the end.
			Assert.Equal(new object[] { @"sample.chm\Colors", @"sample.chm\Green" }, m_Pages.ToArray());
			Assert.True(m_NavEnabled);
			Assert.Equal("Green", tree.SelectedNode.Text);
			Assert.Contains("Green is a cool color", File.ReadAllText(@"\temp\CHMTemp\CHMReader.htm"));
		}

		[Fact]
		public void ALinkOnAnIndexPageOpensInAFileWithoutContents()
		{
			// notoc.chm lies beside the sample and is opened in its place before any selection.
			OpenFile(Path.Combine(Path.GetDirectoryName(Sample.Path), "notoc.chm"));
			((TabControl) Field("tabControl1")).SelectedIndex = 0;
			// The first view follows colors.htm instead of pressing Next; both views keep the
			// Introduction title, while the page file ends with the linked page's text.
			m_Link = "colors.htm";
			Timer timer = StartReadingPages();
			ListBox index = (ListBox) Field("lbIndex");
			index.SelectedIndex = index.Items.IndexOf("Introduction");
			timer.Stop();

			Assert.Equal(new object[] { @"notoc.chm\Introduction", @"notoc.chm\Introduction" }, m_Pages.ToArray());
			Assert.Contains("Red is a warm color", File.ReadAllText(@"\temp\CHMTemp\CHMReader.htm"));
		}

		[Fact]
		public void OpeningASecondFileOpensNoPage()
		{
			// Reopening a file must show no page view, and the tree must still have three top
			// nodes, not the old ones plus new ones.
			Timer timer = StartReadingPages();
			OpenFile(Sample.Path);
			timer.Stop();

			Assert.Empty(m_Pages);
			Assert.Equal(3, ((TreeView) Field("tvContents")).Nodes.Count);
		}

		/// <summary>
		/// Notes the open page view's title; presses > or follows m_Link in the first view and
		/// closes the next.
		/// </summary>
		private void ReadPage(object sender, EventArgs e)
		{
			// Only the first visible HTMLView is handled per tick; the return ends the tick so
			// views are dealt with one at a time.
			foreach (Form form in Application.OpenForms)
			{
				HTMLView view = form as HTMLView;
				if ((view == null) || !view.Visible)
					continue;
				m_Pages.Add(((TextBox) Sample.Field(view, "lbCHMTitle")).Text);
				MenuItem next = (MenuItem) Sample.Field(view, "mnuNext");
				m_NavEnabled = next.Enabled;
				// A count of 1 means this is the first view seen: follow m_Link through the
				// private hot-spot handler with a null sender, or press Next; every later view is
				// closed, which ends the chain.
				if ((m_Pages.Count == 1) && (m_Link != null))
					view.GetType().GetMethod("HTML_HotSpotClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(view, new object[] { null, new OpenNETCF.Windows.Forms.HotSpotClickEventArgs(m_Link) });
				else if (m_Pages.Count == 1)
					next.PerformClick();
				else
					view.Close();
				return;
			}
		}
	}
}
