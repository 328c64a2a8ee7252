/*
 * Opens a compiled HTML help file through HtmlHelpSystem, shows its contents tree, keyword index
 * and full-text search on tabs, and displays pages in a modal HTMLView. OpenCHMFile resets every
 * tab and its init flag, then adds back only the tabs the file supports.
 * tabControl1_SelectedIndexChanged fills a tab's control the first time that tab is chosen. Tree,
 * index and search selections each lead to DisplayPage, which extracts the page and loops over
 * viewers while the user moves with Next, Prev or links. m_bMovingSelection mutes selection
 * handlers during selections made in code, and m_bInLoop keeps the tree from starting a second
 * viewer.
 */
using System;
using System.Windows.Forms;
using System.IO;
using HtmlHelp;
using System.Data;
using System.Collections;

namespace CHMReader
{
	/// <summary>
	/// CHMReader : A WinCE application to extract a HTML Helpv1.3 (.CHM) file and view it. 
	/// </summary>
	public class CHMReader : System.Windows.Forms.Form
	{
		/// <summary>
		/// Set once the contents tree is built for the open file; OpenCHMFile clears it so the next
		/// tab change rebuilds the tree.
		/// </summary>
		private bool m_bContentsInit = false;
		private bool m_bIndexInit = false;
		private bool m_bSearchInit = false;
		/// <summary>
		/// True while code changes a tree or list selection, so the selection handlers return
		/// without opening a page.
		/// </summary>
		private bool m_bMovingSelection = false;
		/// <summary>
		/// True while DisplayPage runs its viewer loop; the loop moves the tree selection itself,
		/// and tvContents_AfterSelect checks this flag so those moves do not start a nested viewer.
		/// </summary>
		private bool m_bInLoop = false;

		/// <summary>
		/// Height to restore when the soft keyboard is hidden.
		/// </summary>
		private int TabOriginalHeight;
		private System.Drawing.Rectangle VisibleRect;

		private System.Windows.Forms.MenuItem mnuFile;
		private System.Windows.Forms.MenuItem mnuOpen;
		private System.Windows.Forms.MenuItem mnuSep;
		private System.Windows.Forms.MenuItem mnuClose;
		private System.Windows.Forms.MenuItem mnuHelp;
		private System.Windows.Forms.MenuItem mnuAbout;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabContents;
		private System.Windows.Forms.TabPage tabSearch;
		private System.Windows.Forms.TabPage tabIndex;
		private System.Windows.Forms.TextBox txtTitle1;
		private System.Windows.Forms.TextBox txtTitle2;
		private System.Windows.Forms.TextBox txtTitle3;
		private System.Windows.Forms.TextBox txtIndex;
		private System.Windows.Forms.TextBox txtSearch;
		private System.Windows.Forms.Button btnSearch;
		private System.Windows.Forms.ColumnHeader colTitle;
		private System.Windows.Forms.ColumnHeader colRank;
		private System.Windows.Forms.OpenFileDialog openFileDialog;
		private System.Windows.Forms.MainMenu mainMenu1;
		private Microsoft.WindowsCE.Forms.InputPanel inputPanel1;
		private System.Windows.Forms.TreeView tvContents;
		private System.Windows.Forms.ListBox lbIndex;
		private System.Windows.Forms.ListView lvSearch;
		/// <summary>
		/// Current search results; row i of its DefaultView is item i of lvSearch, which
		/// lvSearch_ItemActivate uses to map a selection back to a row.
		/// </summary>
		private System.Data.DataTable _hits = null;
		private System.Windows.Forms.CheckBox cbTitlesOnly;
		private System.Windows.Forms.CheckBox cbParital;
		private System.Windows.Forms.Label lbResults;
		/// <summary>
		/// Direction used for the next header click, shared by all columns; it starts false, so the
		/// first click sorts descending.
		/// </summary>
		private bool ascSort = false;
		private System.Windows.Forms.ColumnHeader colLocation;
		private HtmlHelpSystem chm = null;
		/// <summary>
		/// Sorted keyword list shown in lbIndex; entry i matches list item i.
		/// </summary>
		public System.Collections.ArrayList _arrIndex = null;
		/// <summary>
		/// Last item linked by FillTree, used to chain the TOC items into a Prev/Next list in
		/// reading order.
		/// </summary>
		private TOCItem m_PrevItem = null;

		public CHMReader(string[] args)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Read after InitializeComponent, so it holds the designer height of 272.
			TabOriginalHeight = this.tabControl1.Height;
			inputPanel1.EnabledChanged += new EventHandler(inputPanel1_EnabledChanged);
			VisibleRect = inputPanel1.VisibleDesktop;
			// Pages stay hidden until a file is opened; OpenCHMFile adds back only those the file
			// has.
			tabControl1.TabPages.Clear();
			this.Update();

			//
			// Handle commandline open
			//
			if (args.Length == 1)
				OpenCHMFile(new FileInfo(args[0]));
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.mnuFile = new System.Windows.Forms.MenuItem();
			this.mnuOpen = new System.Windows.Forms.MenuItem();
			this.mnuSep = new System.Windows.Forms.MenuItem();
			this.mnuClose = new System.Windows.Forms.MenuItem();
			this.mnuHelp = new System.Windows.Forms.MenuItem();
			this.mnuAbout = new System.Windows.Forms.MenuItem();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabContents = new System.Windows.Forms.TabPage();
			this.tvContents = new System.Windows.Forms.TreeView();
			this.txtTitle1 = new System.Windows.Forms.TextBox();
			this.tabSearch = new System.Windows.Forms.TabPage();
			this.lbResults = new System.Windows.Forms.Label();
			this.cbParital = new System.Windows.Forms.CheckBox();
			this.cbTitlesOnly = new System.Windows.Forms.CheckBox();
			this.lvSearch = new System.Windows.Forms.ListView();
			this.colTitle = new System.Windows.Forms.ColumnHeader();
			this.colLocation = new System.Windows.Forms.ColumnHeader();
			this.colRank = new System.Windows.Forms.ColumnHeader();
			this.btnSearch = new System.Windows.Forms.Button();
			this.txtSearch = new System.Windows.Forms.TextBox();
			this.txtTitle3 = new System.Windows.Forms.TextBox();
			this.tabIndex = new System.Windows.Forms.TabPage();
			this.lbIndex = new System.Windows.Forms.ListBox();
			this.txtIndex = new System.Windows.Forms.TextBox();
			this.txtTitle2 = new System.Windows.Forms.TextBox();
			this.inputPanel1 = new Microsoft.WindowsCE.Forms.InputPanel();
			this.mainMenu1.MenuItems.Add(this.mnuFile);
			this.mainMenu1.MenuItems.Add(this.mnuHelp);
			this.mnuFile.MenuItems.Add(this.mnuOpen);
			this.mnuFile.MenuItems.Add(this.mnuSep);
			this.mnuFile.MenuItems.Add(this.mnuClose);
			this.mnuFile.Text = "File";
			this.mnuOpen.Text = "Open";
			this.mnuOpen.Click += new System.EventHandler(this.mnuOpen_Click);
			this.mnuSep.Text = "-";
			this.mnuClose.Text = "Close";
			this.mnuClose.Click += new System.EventHandler(this.mnuClose_Click);
			this.mnuHelp.MenuItems.Add(this.mnuAbout);
			this.mnuHelp.Text = "Help";
			this.mnuAbout.Text = "About...";
			this.mnuAbout.Click += new System.EventHandler(this.mnuAbout_Click);
			this.openFileDialog.Filter = "CHM Files (*.chm)|*.chm||";
			this.openFileDialog.InitialDirectory = "\\My Documents";
			this.tabControl1.Controls.Add(this.tabContents);
			this.tabControl1.Controls.Add(this.tabSearch);
			this.tabControl1.Controls.Add(this.tabIndex);
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(240, 272);
			this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
			this.tabContents.Controls.Add(this.tvContents);
			this.tabContents.Controls.Add(this.txtTitle1);
			this.tabContents.Location = new System.Drawing.Point(4, 4);
			this.tabContents.Size = new System.Drawing.Size(232, 246);
			this.tabContents.Text = "Contents";
			this.tvContents.ImageIndex = -1;
			this.tvContents.Location = new System.Drawing.Point(0, 19);
			this.tvContents.SelectedImageIndex = -1;
			this.tvContents.Size = new System.Drawing.Size(240, 226);
			this.tvContents.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvContents_AfterSelect);
			this.txtTitle1.ReadOnly = true;
			this.txtTitle1.Size = new System.Drawing.Size(240, 20);
			this.txtTitle1.Text = "";
			this.tabSearch.Controls.Add(this.lbResults);
			this.tabSearch.Controls.Add(this.cbParital);
			this.tabSearch.Controls.Add(this.cbTitlesOnly);
			this.tabSearch.Controls.Add(this.lvSearch);
			this.tabSearch.Controls.Add(this.btnSearch);
			this.tabSearch.Controls.Add(this.txtSearch);
			this.tabSearch.Controls.Add(this.txtTitle3);
			this.tabSearch.Location = new System.Drawing.Point(4, 4);
			this.tabSearch.Size = new System.Drawing.Size(232, 246);
			this.tabSearch.Text = "Search";
			this.lbResults.Location = new System.Drawing.Point(8, 64);
			this.lbResults.Size = new System.Drawing.Size(144, 20);
			this.cbParital.Location = new System.Drawing.Point(112, 40);
			this.cbParital.Size = new System.Drawing.Size(120, 20);
			this.cbParital.Text = "Partial matches";
			this.cbTitlesOnly.Location = new System.Drawing.Point(8, 40);
			this.cbTitlesOnly.Text = "Titles Only";
			this.lvSearch.Columns.Add(this.colTitle);
			this.lvSearch.Columns.Add(this.colLocation);
			this.lvSearch.Columns.Add(this.colRank);
			this.lvSearch.FullRowSelect = true;
			this.lvSearch.Location = new System.Drawing.Point(0, 88);
			this.lvSearch.Size = new System.Drawing.Size(240, 156);
			this.lvSearch.View = System.Windows.Forms.View.Details;
			this.lvSearch.ItemActivate += new System.EventHandler(this.lvSearch_ItemActivate);
			this.lvSearch.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lvSearch_ColumnClick);
			this.colTitle.Text = "Title";
			this.colTitle.Width = 120;
			this.colLocation.Text = "Location";
			this.colLocation.Width = 60;
			this.colRank.Text = "Rank";
			this.colRank.Width = 60;
			this.btnSearch.Location = new System.Drawing.Point(160, 64);
			this.btnSearch.Text = "Search";
			this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
			this.txtSearch.Location = new System.Drawing.Point(0, 19);
			this.txtSearch.Size = new System.Drawing.Size(240, 20);
			this.txtSearch.Text = "";
			this.txtSearch.LostFocus += new System.EventHandler(this.txtSearch_LostFocus);
			this.txtSearch.GotFocus += new System.EventHandler(this.txtSearch_GotFocus);
			this.txtSearch.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtSearch_KeyPress);
			this.txtTitle3.ReadOnly = true;
			this.txtTitle3.Size = new System.Drawing.Size(240, 20);
			this.txtTitle3.Text = "";
			this.tabIndex.Controls.Add(this.lbIndex);
			this.tabIndex.Controls.Add(this.txtIndex);
			this.tabIndex.Controls.Add(this.txtTitle2);
			this.tabIndex.Location = new System.Drawing.Point(4, 4);
			this.tabIndex.Size = new System.Drawing.Size(232, 246);
			this.tabIndex.Text = "Index";
			this.lbIndex.Location = new System.Drawing.Point(0, 38);
			this.lbIndex.Size = new System.Drawing.Size(240, 197);
			this.lbIndex.SelectedIndexChanged += new System.EventHandler(this.lbIndex_SelectedIndexChanged);
			this.txtIndex.Location = new System.Drawing.Point(0, 19);
			this.txtIndex.Size = new System.Drawing.Size(240, 20);
			this.txtIndex.Text = "";
			this.txtIndex.LostFocus += new System.EventHandler(this.txtIndex_LostFocus);
			this.txtIndex.GotFocus += new System.EventHandler(this.txtIndex_GotFocus);
			this.txtIndex.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtIndex_KeyPress);
			this.txtIndex.TextChanged += new System.EventHandler(this.txtIndex_TextChanged);
			this.txtTitle2.ReadOnly = true;
			this.txtTitle2.Size = new System.Drawing.Size(240, 20);
			this.txtTitle2.Text = "";
			this.inputPanel1.EnabledChanged += new System.EventHandler(this.inputPanel1_EnabledChanged);
			this.Controls.Add(this.tabControl1);
			this.Menu = this.mainMenu1;
			this.Text = "CHMReader.Net";
		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			//
			// Handle register
			//
			try
			{
				// Maps .chm to the chmfile class, with a DefaultIcon and a Shell\Open\Command that
				// start this program with the file. Any registry failure is swallowed, so the form
				// still runs.
				OpenNETCF.Win32.RegistryKey rkey = OpenNETCF.Win32.Registry.ClassesRoot.OpenSubKey(@"\", true);
				OpenNETCF.Win32.RegistryKey rkDotHLP = rkey.CreateSubKey(".chm") ;
				rkDotHLP.SetValue("", "chmfile") ;
				OpenNETCF.Win32.RegistryKey rkChmFile = rkey.CreateSubKey("chmfile");
				// DefaultIcon:	\Program Files\CHMReader.Net\CHMReader.Net.exe,0
				OpenNETCF.Win32.RegistryKey rkChmFileIcon = rkChmFile.CreateSubKey(@"DefaultIcon");
				rkChmFileIcon.SetValue("", @"\Program files\CHMReader.Net\CHMReader.Net.exe,0");
                                       
				// shell\open\command : "\Program Files\CHMReader.Net\CHMReader.Net.exe" "%1"
				OpenNETCF.Win32.RegistryKey rkChmFileSO = rkChmFile.CreateSubKey(@"Shell\Open\Command");
				rkChmFileSO.SetValue("", "\"" + @"\Program Files\CHMReader.Net\CHMReader.Net.exe" + "\" " + "\"" + @"%1" + "\"");
				rkChmFileSO.Close();
				rkChmFileIcon.Close();
				rkChmFile.Close();
				rkDotHLP.Close();
				rkey.Close();
			}
			catch (Exception)
			{
			}

			Application.Run(new CHMReader(args));
		}

		private void mnuOpen_Click(object sender, System.EventArgs e)
		{
			// The open file stays until OpenCHMFile replaces it, so a cancelled dialog leaves it
			// in use.
			this.openFileDialog.InitialDirectory = GetInitialDir();
			if ( this.openFileDialog.ShowDialog() == DialogResult.OK)
			{
				FileInfo fi = new FileInfo(openFileDialog.FileName);
				SaveInitialDir(fi.DirectoryName);
				this.Update();
				OpenCHMFile(fi);

				fi = null;
			}
		}

		/// <summary>
		/// Reads the last used folder from HKCU\CHMReader\CHMDir. CreateSubKey makes the key when
		/// it is missing, so a first run gets the default, and any registry error also falls back
		/// to \My Documents.
		/// </summary>
		private string GetInitialDir()
		{
			string s = @"\My Documents";
			string sd = s;

			OpenNETCF.Win32.RegistryKey rkey = null;
			
			try
			{
				rkey = OpenNETCF.Win32.Registry.CurrentUser.CreateSubKey(@"CHMReader");
				s = rkey.GetValue("CHMDir", sd).ToString();
				rkey.Close();
			}
			catch (Exception)
			{
				s = sd;
			}

			return s;

		}

		/// <summary>
		/// Errors are ignored, so a failed save only loses the remembered folder.
		/// </summary>
		private void SaveInitialDir(string Dir)
		{
			OpenNETCF.Win32.RegistryKey rkey = null;
			
			try
			{
				rkey = OpenNETCF.Win32.Registry.CurrentUser.CreateSubKey(@"CHMReader");
				rkey.SetValue("CHMDir", Dir);			
				rkey.Close();

			}
			catch (Exception)
			{
			}

		}


		private void mnuClose_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void mnuAbout_Click(object sender, System.EventArgs e)
		{
			About dlg = new About();
			dlg.ShowDialog();
		}

		#region CHM
		private void OpenCHMFile(FileInfo CHMFileInfo)
		{
			Cursor.Current = Cursors.WaitCursor;
			
			if (chm != null)
				chm = null;

			// txtTitle1 also becomes the prefix of every viewer title in DisplayPage.
			this.txtTitle1.Text = this.txtTitle2.Text = this.txtTitle3.Text = CHMFileInfo.Name;

			// Mono's TabControl fails when its pages are cleared while a control on one of them has
			// the focus, so the focus moves to the tab control first.
			tabControl1.Focus();
			tabControl1.TabPages.Clear();
			this.Update();

			// Clearing each init flag makes the tab rebuild its control for the new file when it
			// is next selected.
			m_bContentsInit = false;
			// Clearing the tree moves its selection off an entry of the previous file.
			m_bMovingSelection = true;
			this.tvContents.Nodes.Clear();
			m_bMovingSelection = false;

			m_bIndexInit = false;
			this.txtIndex.Text = "";
			this.lbIndex.Items.Clear();

			m_bSearchInit = false;
			this.txtSearch.Text = "";
			this.lvSearch.Items.Clear();

			chm = new HtmlHelpSystem();
			// Errors from opening the file are not caught here and reach the caller.
			chm.OpenFile(CHMFileInfo.FullName);

			// Load only those tabs that are present.
			tabControl1.TabPages.Clear();
			if (chm.HasTableOfContents)
			{
				tabControl1.TabPages.Add(tabContents);
				tabContents.Text = "Contents";
				this.Update();
			}
            
			if (chm.HasIndex)
			{
				tabControl1.TabPages.Add(tabIndex);
				tabIndex.Text = "Index";
				this.Update();
			}
            
			if (chm.FullTextSearch)
			{
				tabControl1.TabPages.Add(tabSearch);
				tabSearch.Text = "Search";
				this.Update();
			}

			// Force selection to Contents
			tabControl1.SelectedIndex = -1;
			// The index was set to -1 first, so this assignment is always a change and raises the
			// event even when Contents was already at 0. A file without contents gives IndexOf -1,
			// and then no tab is selected.
			tabControl1.SelectedIndex = tabControl1.TabPages.IndexOf(tabContents);
			// Mono raises no SelectedIndexChanged for a tab control whose window is not made yet,
			// as on a start with a file, so the handler is called here too. The m_b...Init flags
			// make a second call do nothing.
			tabControl1_SelectedIndexChanged(this, EventArgs.Empty);

			Cursor.Current =Cursors.Default;
		}

		/// <summary>
		/// Finds the TOC entry for a link by walking the Next chain that FillTree built, starting
		/// at the first root. The entry must have a Local that ends with the link. Example:
		/// "../../html/a.htm" loses both "../" prefixes and becomes "/html/a.htm".
		/// </summary>
		private TOCItem FindTOCItem(string Url)
		{
			// A file without contents leaves the tree empty, so no entry matches.
			if (this.tvContents.Nodes.Count == 0)
				return null;

			TOCItem toc = (TOCItem) this.tvContents.Nodes[0].Tag;

			while (true)
				if (Url.StartsWith("../"))
					Url = Url.Substring(3);
				else
					break;
			
			if (!Url.StartsWith("/"))
				Url = "/" + Url;

			while (toc != null)
			{
				// Local ends with Url only when the first occurrence of Url starts at Local.Length
				// - Url.Length. Example: Local "/help/html/a.htm" (16) and Url "/html/a.htm" (11)
				// give IndexOf 5 = 16 - 11, a match. A missing Url gives -1, which the length
				// check keeps below the bound.
				if ((Url.Length <= toc.Local.Length)
					&& (toc.Local.IndexOf(Url) >= (toc.Local.Length-Url.Length)))
					return toc;
				toc = toc.Next;
			}

			
			return null;
		}

		/// <summary>
		/// Opens a page without Next/Prev buttons; index and search use this form.
		/// </summary>
		private void DisplayPage(string Url, string Title)
		{
			DisplayPage(Url, Title, false);
		}

		/// <summary>
		/// The outer loop builds one modal view per page; the inner loop reuses the same view while
		/// only an in-page anchor changes. Next and Prev follow the TOC chain from the tree's
		/// selected node. The method returns when the view reports Close or None, or at once for an
		/// empty Url.
		/// </summary>
		private void DisplayPage(string Url, string Title, bool bEnableNavButtons)
		{
			bool bClose = false;
			string fname = "";

			if (Url == "")
			{
				return;
			}

			do 
			{
				HTMLView view = new HTMLView();
				view.NavButtons(bEnableNavButtons);

				m_bInLoop = true; // Don't allow to call again because we're already in a DialogLoop
                 
				Cursor.Current = Cursors.WaitCursor;
				 
				string ChmFile = "";
				string OrigUrl = "";
				string Anchor = "";
				// Splits Url into the help file, the inner path and the anchor; if that fails, Url
				// is taken as a path in the open file with no anchor.
				if (! chm.BaseStream.GetCHMParts(Url, ref ChmFile, ref OrigUrl, ref Anchor))
				{
					// Set Url as filename, Orig url as index and anchor as "#"
					ChmFile = chm.BaseStream.CHMFileName;
					OrigUrl = Url;
					Anchor = "";
				}

				// m_bInLoop was set above, so it is cleared here before this early return.
				if ((OrigUrl == "")
					|| (ChmFile == ""))
				{
					Cursor.Current = Cursors.Default;
					m_bInLoop = false; // Allow loop again
					return; // Nothing
				}

				// Extracts the page under \temp\CHMTemp and returns its HTML. An empty result or
				// one with a leading "#" is shown as message text rather than loaded.
				fname = chm.BaseStream.GetHTMLAndFiles(@"\temp\CHMTemp", Url);
				
				if (fname == "")
				{
					view.SetHTMLText("Unspecified error displaying : " + Url);
				}
				else
				{
					if (fname.StartsWith("#"))
					{
						//file, not found, we want to omit the #.
						view.SetHTMLText(fname.Substring(1));
					}
					else
					{
						// The HTML goes to one fixed file that is loaded by file URL, so the
						// anchor can be added as a fragment. Each page overwrites the previous
						// one.
						string path = @"\temp\CHMTemp\CHMReader.htm";
						if (File.Exists(path))
							File.Delete(path);

						StreamWriter file = new StreamWriter(path);
						file.WriteLine(fname);
						file.Close();

						if (Anchor != "")
							path = path + "#" + Anchor;

						view.SetUrl("file://" + path);
					}
				}

				view.SetTitle(this.txtTitle1.Text + @"\" + Title);

				bool bChangeAnchor = false;
					do 
					{
						bChangeAnchor = false;
						Cursor.Current = Cursors.Default;
						view.ShowDialogEx();
						Cursor.Current = Cursors.WaitCursor;
						TreeNode curr = null;
						// After the dialog closes, WhereNext tells why it closed.
						switch (view.WhereNext)
						{
							case EnumWhereNext.Next:
								// When the selected entry has no Next (the last one), Url and
								// Title stay unchanged and the outer loop shows the same page
								// again.
								curr = this.tvContents.SelectedNode;
								TOCItem nextTOC = (TOCItem) curr.Tag;
								if (nextTOC != null)
								{
									if (nextTOC.Next != null)
									{
										Url = nextTOC.Next.Url;
										// Setting SelectedNode raises AfterSelect, and m_bInLoop
										// keeps that from opening a nested viewer.
										this.tvContents.SelectedNode = nextTOC.Next.treeNode;
										Title = nextTOC.Next.Name;
									}
								}
								break;
							case EnumWhereNext.Prev:
								curr = this.tvContents.SelectedNode;
								TOCItem prevTOC = (TOCItem) curr.Tag;
								if (prevTOC != null)
								{
									if (prevTOC.Prev != null)
									{
										Url = prevTOC.Prev.Url;
										this.tvContents.SelectedNode = prevTOC.Prev.treeNode;
										Title = prevTOC.Prev.Name;
									}
								}
								break;
							case EnumWhereNext.Close:
								bClose = true;
								break;
							case EnumWhereNext.None:
								bClose = true;
								break;
							// A link starting with "#" stays in this view and only moves the
							// anchor. Any other link leaves the inner loop so a new view loads the
							// Url; the tree follows only when FindTOCItem finds an entry.
							case EnumWhereNext.Link:
								Url = view.Link;
								if (Url.StartsWith("#"))
								{
									bChangeAnchor = true;
									view.SetAnchor(Url.Substring(1));
									Title = "";
								}
								else
								{
									bChangeAnchor = false;
									TOCItem item = FindTOCItem(Url);
									if (item != null)
									{
										this.tvContents.SelectedNode = item.treeNode;
										Title = item.Name;
									}
								}
								break;
						}
                  
					} while (bChangeAnchor);

				// Each page's view is disposed before the next one is made.
				view.Dispose();
				view = null;
			} 
			while (!bClose);
			
			m_bInLoop = false; // Allow loop again
			Cursor.Current = Cursors.Default;
		}

		#endregion

		#region EventHandlers

		private void tabControl1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// With no file open there is nothing to build.
			if (chm == null) return;
			if (tabControl1.SelectedIndex == tabControl1.TabPages.IndexOf(tabContents))
			{
				if ((!m_bContentsInit) && chm.HasTableOfContents)
			    {
				    // Initialize Contents Tree
				    this.tvContents.Nodes.Clear();
				    m_PrevItem = null;

					// FillTree links the whole TOC into one Prev/Next chain, which DisplayPage and
					// FindTOCItem rely on.
					foreach (TOCItem toc in chm.TableOfContents.TOC)
						FillTree(toc, this.tvContents.Nodes);

				    this.tabContents.Show();

				    // Opens the first two levels: each root and its direct children.
				    foreach (TOCItem toc1 in chm.TableOfContents.TOC)
				    {
					    toc1.treeNode.Expand();
						foreach (TOCItem toc2 in toc1.Children)
							toc2.treeNode.Expand();
				    }

					// Muted, so selecting the root on load does not open a page.
					m_bMovingSelection = true;
				    this.tvContents.SelectedNode = this.tvContents.Nodes[0]; // Select Root
				    m_bMovingSelection = false;

				    m_bContentsInit = true;
			    }
            }

			if (tabControl1.SelectedIndex == tabControl1.TabPages.IndexOf(tabIndex))
			{
				if (!m_bIndexInit)
				{
					lbIndex.Items.Clear();
					this.lbIndex.DisplayMember = "Title";
					// KLinks are preferred over ALinks. With neither, the list stays empty, but
					// the flag is still set.
					if (chm.HasIndex)
						if (chm.HasKLinks)
							BuildIndex(chm.Index, IndexType.KeywordLink);
						else
							if (chm.HasALinks)
							BuildIndex(chm.Index, IndexType.AssiciativeLinks);
					if (lbIndex.Items.Count > 0)
					{
						m_bMovingSelection = true;
						this.lbIndex.SelectedIndex = 0;
						m_bMovingSelection = false;
					}

					m_bIndexInit = true;
				}
			}

			if (tabControl1.SelectedIndex == tabControl1.TabPages.IndexOf(tabSearch))
			{
				if (!m_bSearchInit)
				{
					this.lvSearch.Items.Clear();
					// Nothing is prebuilt for search; btnSearch_Click runs each query.
					if (chm.FullTextSearch)
						m_bSearchInit = true;
				}
			}
		
		}

		/// <summary>
		/// The soft keyboard is shown only while a text box has focus.
		/// </summary>
		private void txtIndex_GotFocus(object sender, System.EventArgs e)
		{
			this.inputPanel1.Enabled = true;
		}

		private void txtIndex_LostFocus(object sender, System.EventArgs e)
		{
			this.inputPanel1.Enabled = false;
		}

		private void txtSearch_GotFocus(object sender, System.EventArgs e)
		{
			this.inputPanel1.Enabled = true;
		}

		private void txtSearch_LostFocus(object sender, System.EventArgs e)
		{
			this.inputPanel1.Enabled = false;
		}

		/// <summary>
		/// Shrinks the tab control to the visible desktop height while the panel is up and restores
		/// it otherwise. Each page's list is then stretched to 2 pixels above its page bottom. At
		/// designer sizes, lbIndex gets 4 + 246 - 38 - 2 = 210.
		/// </summary>
		private void inputPanel1_EnabledChanged(object sender, System.EventArgs e)
		{
			if (!this.inputPanel1.Enabled)
			{
				VisibleRect = inputPanel1.VisibleDesktop;
				this.tabControl1.Height = TabOriginalHeight;
			}
			else
			{
				VisibleRect = inputPanel1.VisibleDesktop;
				this.tabControl1.Height = VisibleRect.Height;
			}

			this.tvContents.Height = this.tabContents.Bottom-this.tvContents.Top-2;
			this.lbIndex.Height = this.tabIndex.Bottom-this.lbIndex.Top-2;
			this.lvSearch.Height = this.tabSearch.Bottom-this.lvSearch.Top-2;
		}


		/// <summary>
		/// Recursive and depth-first: every item gets its tree node, a Tag back to itself, and
		/// Prev/Next links. Roots A(A1, A2) and B give A→A1→A2→B. m_PrevItem must be null before
		/// the first call.
		/// </summary>
		private void FillTree(TOCItem Item, System.Windows.Forms.TreeNodeCollection ParentNode)
		{
			TreeNode newparent = new TreeNode(Item.Name);
			newparent.Tag = Item;
	
			if (m_PrevItem != null)
				m_PrevItem.Next = Item;
			Item.Prev = m_PrevItem;
			m_PrevItem = Item;

			Item.treeNode = newparent;
			ParentNode.Add(newparent);
			foreach (TOCItem child in Item.Children)
				FillTree(child, newparent.Nodes);  
		}

		private void tvContents_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			if (m_bMovingSelection) return;

			// Only selections from the mouse, the keyboard or an unknown source open a page; the
			// other actions, such as expanding or collapsing, return. Selections made in code
			// elsewhere are already muted by m_bMovingSelection.
			if (e.Action != TreeViewAction.ByMouse && e.Action != TreeViewAction.ByKeyboard && e.Action != TreeViewAction.Unknown)
				return;

			// Inside the viewer loop, tree moves only mark the current entry.
			if (!m_bInLoop)
			{
				TOCItem toc = (TOCItem) this.tvContents.SelectedNode.Tag;
				DisplayPage(toc.Url, this.tvContents.SelectedNode.Text, true);
			}
		}

		/// <summary>
		/// Sorts the chosen link list in place and lists it in the same order, so lbIndex index i
		/// matches _arrIndex[i]. Each entry is indented by its level.
		/// </summary>
		public void BuildIndex(Index index, IndexType typeOfIndex)
		{
			if (_arrIndex != null)
				_arrIndex = null;
			switch (typeOfIndex)
			{
				case IndexType.AssiciativeLinks:
					_arrIndex = index.ALinks;
					break;
				case IndexType.KeywordLink:
					_arrIndex = index.KLinks;
					break;
			}
			_arrIndex.Sort();

			lbIndex.Items.Clear();
			foreach (IndexItem item in _arrIndex)
				lbIndex.Items.Add(GetIndent(item.Indent) + item.KeyWord);
		}

		/// <summary>
		/// Three spaces per level; indent 2 gives six spaces.
		/// </summary>
		private string GetIndent(int indent)
		{
			string s = "";
			for (int k = 0; k < indent; k++)
				s += "   ";
			return s;
		}

		/// <summary>
		/// Selects the first entry whose lowercased text starts with the trimmed, lowercased input,
		/// with the selection muted so typing opens nothing. Empty input matches item 0. Indented
		/// subentries begin with spaces, so trimmed input does not match them.
		/// </summary>
		private void txtIndex_TextChanged(object sender, System.EventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor;
			int pos = -1;
			string search = this.txtIndex.Text.Trim().ToLower();
			int length = search.Length;
			foreach (string item in this.lbIndex.Items)
			{
				pos++;
				string s = item.ToLower();
				if (length > s.Length)
					continue;

				if (s.Substring(0, length) == search)
				{
					m_bMovingSelection = true;
					this.lbIndex.SelectedIndex = pos;
					m_bMovingSelection = false;
					Cursor.Current = Cursors.Default;
					return;
				}
			}

			Cursor.Current = Cursors.Default;
		}
		
		private void txtIndex_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if ((e.KeyChar == '\r') && (this.lbIndex.SelectedIndex >= 0))
			{
				// Typing only moved a muted selection, so Enter calls the handler directly to open
				// the entry.
				lbIndex_SelectedIndexChanged(sender, EventArgs.Empty);
				e.Handled = true;
			}
		}

		private void lbIndex_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (m_bMovingSelection) return;
			if (this.lbIndex.SelectedIndex < 0 || _arrIndex == null) return;

			IndexItem item = (IndexItem) _arrIndex[this.lbIndex.SelectedIndex];
			// An entry with no topics that is a see-also puts its first target in txtIndex, whose
			// TextChanged jumps to it.
			if (item.Topics.Count == 0)
			{
				if (item.IsSeeAlso)
					this.txtIndex.Text = item.SeeAlso[0];
				return;
			}
			IndexTopic topic = null;
			// Several topics open a chooser; cancelling leaves topic null, and nothing is shown.
			if (item.Topics.Count > 1)
			{
				TopicsDlg dlg = new TopicsDlg(item.Topics);
				if (dlg.ShowDialog() == DialogResult.OK)
					topic = dlg.SelectedTopic;
			}
			else
				topic = (IndexTopic) item.Topics[0];

			if (topic != null)
				DisplayPage(topic.URL, topic.Title);	
		}


		private void btnSearch_Click(object sender, System.EventArgs e)
		{
			this.lvSearch.Items.Clear();
								
			if (this.txtSearch.Text == "")
				return;

			// At most 500 hits, with the partial-match and titles-only options taken from the
			// check boxes.
			DataTable hits = chm.PerformSearch(this.txtSearch.Text, 500, this.cbParital.Checked, this.cbTitlesOnly.Checked);
			SetResults( hits );
		}

		private void lvSearch_ItemActivate(object sender, System.EventArgs e)
		{
			if ( this.lvSearch.SelectedIndices.Count != 1 )
				return;
			// Valid while the view order is the one SetResults last listed.
			System.Data.DataRowView result = _hits.DefaultView[ this.lvSearch.SelectedIndices[0] ];
			string Url = result["Url"].ToString();
			string Title = result["Title"].ToString();

			DisplayPage(Url, Title);	
		}


		private void txtSearch_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if (e.KeyChar == '\r') // Return key, then do lookup
				btnSearch_Click(sender, e );
		}

		public void SetResults( System.Data.DataTable hits )
		{
			// A null table clears the list and reports 0 results.
			this.lvSearch.Items.Clear();
			_hits = hits;
			if ( _hits != null )
			{
				for ( int i = 0 ; i < _hits.DefaultView.Count ; i++ )
				{
					System.Windows.Forms.ListViewItem item = new System.Windows.Forms.ListViewItem( _hits.DefaultView[i].Row[ "Title" ].ToString() );
					
					// Only the last path segment is shown; "\a\b.chm" and "/a/b.chm" show "b.chm".
					string[] locParts = _hits.DefaultView[i].Row[ "Location" ].ToString().Split( '\\', '/' );
					// The last element of Split is the text after the final separator, or the
					// whole string when there is none.
					item.SubItems.Add( locParts[locParts.Length-1]);
					item.SubItems.Add ( _hits.DefaultView[i].Row[ "Rating" ].ToString() );
					this.lvSearch.Items.Add( item );
				}
				lbResults.Text = _hits.DefaultView.Count.ToString() + " Result(s)";
			}
			else
				lbResults.Text = "0 Result(s)";
		}

		private void lvSearch_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			// Column 1 sorts by Location, column 2 by Rating, and any other column by Title. For
			// example, a first click on Rank gives "Rating DESC", and the next click on any column
			// sorts ascending.
			string sort = "Title " + ( ascSort ? "ASC" : "DESC" );
			if ( e.Column == 1 )
				sort = "Location " + ( ascSort ? "ASC" : "DESC" );
			if ( e.Column == 2 )
				sort = "Rating " + ( ascSort ? "ASC" : "DESC" );
			ascSort = !ascSort;
				
			if ( _hits != null )
			{
				_hits.DefaultView.Sort = sort;
				// Rebuilds the list from the newly sorted view so rows and view indices match
				// again.
				SetResults( _hits );
			}
		}
		#endregion
	
	}
}
