// Stand-in for OpenNETCF.Windows.Forms.HTMLViewer, which wraps the HTML view control of a Windows CE
// device, a renderer. This one renders no HTML: it shows the page's text with the tags dropped and
// lists the page's links below it; a click on a link raises HotSpotClick.
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace OpenNETCF.Windows.Forms
{
	/// <summary>
	/// Shows an HTML page.
	/// </summary>
	public class HTMLViewer : System.Windows.Forms.Control
	{
		public delegate void HotSpotClickEventHandler(object sender, HotSpotClickEventArgs e);

		/// <summary>
		/// Raised when a link of the page is clicked.
		/// </summary>
		public event HotSpotClickEventHandler HotSpotClick;

		private static Regex s_Hidden = new Regex(@"<(head|script|style)\b.*?</\1\s*>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
		private static Regex s_Tag = new Regex(@"<(/?)(\w+)([^>]*)>");
		private static Regex s_Attribute = new Regex(@"\b(name|id|href)\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s>]+))", RegexOptions.IgnoreCase);
		private static Regex s_Block = new Regex(@"^(p|br|div|h\d|li|tr|ul|ol|table|hr)$");

		private TextBox m_Text;
		private ListBox m_Links;
		/// <summary>
		/// The href of each entry of m_Links.
		/// </summary>
		private ArrayList m_Hrefs = new ArrayList();
		/// <summary>
		/// The position in the text of each anchor, by its name.
		/// </summary>
		private Hashtable m_Anchors = new Hashtable();
		private int m_ZoomLevel = 2;
		private bool m_EnableClearType = false;
		private bool m_ShrinkMode = false;

		public HTMLViewer()
		{
			m_Text = new TextBox();
			m_Text.Multiline = true;
			m_Text.ReadOnly = true;
			m_Text.ScrollBars = ScrollBars.Vertical;
			m_Links = new ListBox();
			m_Links.Click += new EventHandler(m_Links_Click);
			this.Controls.Add(m_Text);
			this.Controls.Add(m_Links);
		}

		/// <summary>
		/// The links take the bottom quarter of what the parent's client area shows, the text the
		/// rest. (Mono's TextBox keeps one line's height when docked to fill.)
		/// </summary>
		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);
			int height = (Parent == null) ? Height : Math.Min(Height, Parent.ClientSize.Height - Top);
			m_Text.SetBounds(0, 0, Width, height - height / 4);
			m_Links.SetBounds(0, height - height / 4, Width, height / 4);
		}

		/// <summary>
		/// The HTML of the page to show.
		/// </summary>
		public string Source
		{
			set { ShowHTML(value); }
		}

		/// <summary>
		/// "file://", a path and maybe "#" and an anchor: shows that file's HTML, then the anchor.
		/// </summary>
		public string Url
		{
			set
			{
				string path = value;
				string anchor = "";
				if (path.StartsWith("file://"))
					path = path.Substring(7);
				int hash = path.IndexOf('#');
				if (hash >= 0)
				{
					anchor = path.Substring(hash + 1);
					path = path.Substring(0, hash);
				}
				ShowHTML(File.ReadAllText(path));
				JumpAnchor(anchor);
			}
		}

		/// <summary>
		/// 0 (smallest) to 4 (largest): the size of the text.
		/// </summary>
		public int ZoomLevel
		{
			get { return m_ZoomLevel; }
			set
			{
				m_ZoomLevel = value;
				m_Text.Font = new Font(FontFamily.GenericSansSerif, 7 + 2 * value, FontStyle.Regular);
			}
		}

		public bool EnableClearType
		{
			get { return m_EnableClearType; }
			set { m_EnableClearType = value; }
		}

		/// <summary>
		/// Whether the page is shrunk to fit the window.
		/// </summary>
		public bool ShrinkMode
		{
			get { return m_ShrinkMode; }
			set { m_ShrinkMode = value; }
		}

		/// <summary>
		/// Scrolls the text to the anchor of that name, an a name or an id; does nothing when the
		/// page has no such anchor.
		/// </summary>
		public void JumpAnchor(string name)
		{
			if (!m_Anchors.ContainsKey(name))
				return;
			m_Text.SelectionStart = (int) m_Anchors[name];
			m_Text.SelectionLength = 0;
			m_Text.ScrollToCaret();
		}

		private void ShowHTML(string html)
		{
			StringBuilder text = new StringBuilder();
			m_Hrefs.Clear();
			m_Links.Items.Clear();
			m_Anchors.Clear();
			string href = null;
			int linkStart = 0;
			int pos = 0;
			html = s_Hidden.Replace(html, "");
			foreach (Match tag in s_Tag.Matches(html))
			{
				AppendText(text, html.Substring(pos, tag.Index - pos));
				pos = tag.Index + tag.Length;
				string name = tag.Groups[2].Value.ToLower();
				if (s_Block.IsMatch(name))
					text.Append("\r\n");
				if (tag.Groups[1].Value == "/")
				{
					if (name == "a" && href != null)
					{
						string caption = text.ToString(linkStart, text.Length - linkStart).Trim();
						m_Links.Items.Add(caption == "" ? href : caption);
						m_Hrefs.Add(href);
						href = null;
					}
				}
				else
				{
					foreach (Match attribute in s_Attribute.Matches(tag.Groups[3].Value))
					{
						string key = attribute.Groups[1].Value.ToLower();
						string value = WebUtility.HtmlDecode(attribute.Groups[2].Value + attribute.Groups[3].Value + attribute.Groups[4].Value);
						if (key == "id" || (key == "name" && name == "a"))
							m_Anchors[value] = text.Length;
						else if (key == "href" && name == "a")
						{
							href = value;
							linkStart = text.Length;
						}
					}
				}
			}
			AppendText(text, html.Substring(pos));
			m_Text.Text = text.ToString();
		}

		private static void AppendText(StringBuilder text, string html)
		{
			text.Append(WebUtility.HtmlDecode(Regex.Replace(html, @"\s+", " ")));
		}

		private void m_Links_Click(object sender, EventArgs e)
		{
			if ((m_Links.SelectedIndex < 0) || (HotSpotClick == null))
				return;
			HotSpotClick(this, new HotSpotClickEventArgs((string) m_Hrefs[m_Links.SelectedIndex]));
		}
	}
}
