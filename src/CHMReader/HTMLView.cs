/*
 * Shows one HTML page in an HTMLViewer under a read-only title box, with menus for text size,
 * ClearType and fit-to-window. Those settings live as values under a CHMReader key in the
 * current-user registry: they are read in the constructor, and each change is written back at
 * once. The Prev and Next menus and any hotspot click close the form, recording why in the public
 * WhereNext field and, for a link, its URL in Link. A caller sets the page with SetHTMLText or
 * SetUrl, may then call SetAnchor, and shows the form with ShowDialogEx.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using OpenNETCF.Win32;
using OpenNETCF.Windows.Forms;

namespace CHMReader
{
	/// <summary>
	/// Summary description for HTMLView.
	/// </summary>
	public enum EnumWhereNext{Prev=0, Next=1, Close=2, Link=3, None=4};
	public class HTMLView : System.Windows.Forms.Form
	{
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem mnuTools;
		private System.Windows.Forms.MenuItem mnuTextSize;
		private System.Windows.Forms.MenuItem mnuSmallest;
		private System.Windows.Forms.MenuItem mnuSmall;
		private System.Windows.Forms.MenuItem mnuMedium;
		private System.Windows.Forms.MenuItem mnuLarge;
		private System.Windows.Forms.MenuItem mnuLargest;
		private System.Windows.Forms.MenuItem mnuClearType;
		private System.Windows.Forms.MenuItem mnuFitToWindow;
		private System.Windows.Forms.MenuItem mnuAbout;
		protected OpenNETCF.Windows.Forms.HTMLViewer HTML;
		private System.Windows.Forms.MenuItem mnuHelp;
		private System.Windows.Forms.MenuItem mnuPrev;
		private System.Windows.Forms.MenuItem mnuNext;
		private System.Windows.Forms.TextBox lbCHMTitle;
	
		/// <summary>
		/// Why the form closed. ShowDialogEx resets it to Close, so closing any way other than
		/// Prev, Next or a hotspot leaves Close.
		/// </summary>
		public  EnumWhereNext WhereNext = EnumWhereNext.Close;
		/// <summary>
		/// Set only by a hotspot click and never cleared here, so it keeps the last clicked URL
		/// across later shows.
		/// </summary>
		public  string		  Link = "";
		/// <summary>
		/// Anchor that ShowDialogEx jumps to. SetHTMLText and SetUrl clear it, so SetAnchor must
		/// come after them.
		/// </summary>
		private string		  m_Anchor = "";

		 

	

		/// <summary>
		/// Value names stored under the CHMReader key in the current-user registry.
		/// </summary>
		private string regClearType		= "ClearType";
		private string regTextSize		= "TextSize";
		private string regFitToWindow	= "FitToWindow";

		public HTMLView()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// The viewer is created after InitializeComponent and placed directly under the title
			// box, sized to the form as it is at construction.
			HTML = new OpenNETCF.Windows.Forms.HTMLViewer();
			HTML.Top			= lbCHMTitle.Top + lbCHMTitle.Height;
			HTML.Left			= 0;
			HTML.Width			= this.Width;
			HTML.Height			= this.Height - lbCHMTitle.Height;
			this.Controls.Add(HTML);
			HTML.Source			="";
			HTML.HotSpotClick +=new OpenNETCF.Windows.Forms.HTMLViewer.HotSpotClickEventHandler(HTML_HotSpotClick);

			//Read configuration
			RegistryKey key=null;
			// Each Set call below also writes its value back to the registry, so the first run
			// stores the defaults: text size 2 (Medium), ClearType off, fit-to-window off.
			try
			{
				key=Registry.CurrentUser.CreateSubKey("CHMReader");				

				SetTextSize(Convert.ToInt32(key.GetValue(regTextSize,2).ToString()));

				bool bClearType = false;
				// Stored as an int; any nonzero value counts as on.
				int i=Convert.ToInt32(key.GetValue(regClearType,0)); //The first time return 0 as default value for ClearType
				if(i!=0)
					bClearType=true;
				SetClearType(bClearType);

				bool bFitToWindow = false;
				i=Convert.ToInt32(key.GetValue(regFitToWindow,0)); //The first time return 0 as default value for FitToWindow
				if(i!=0)
					bFitToWindow=true;
				SetFitToWindow(bFitToWindow);

				key.Close();
			}
			catch(Exception Ex)
			{
				key.Close();
				System.Diagnostics.Debug.WriteLine(Ex.Message);
				//Ignores the exception
			}

		}

		public void SetTitle(string Title)
		{
			this.lbCHMTitle.Text = Title;
			
			
		}

		
		public void SetHTMLText(string HTMLText)
		{
			m_Anchor	= "";
			
			HTML.Source		= HTMLText;
		}

		public void SetUrl(string Url)
		{
			m_Anchor= "";
			HTML.Url= Url;
		}

		/// <summary>
		/// Enables or disables both arrow menus together.
		/// </summary>
		public void NavButtons(bool bEnableNavButtons)
		{
			mnuNext.Enabled=bEnableNavButtons;
			mnuPrev.Enabled=bEnableNavButtons;
		}
		
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{ 
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.mnuTools = new System.Windows.Forms.MenuItem();
			this.mnuClearType = new System.Windows.Forms.MenuItem();
			this.mnuTextSize = new System.Windows.Forms.MenuItem();
			this.mnuSmallest = new System.Windows.Forms.MenuItem();
			this.mnuSmall = new System.Windows.Forms.MenuItem();
			this.mnuMedium = new System.Windows.Forms.MenuItem();
			this.mnuLarge = new System.Windows.Forms.MenuItem();
			this.mnuLargest = new System.Windows.Forms.MenuItem();
			this.mnuFitToWindow = new System.Windows.Forms.MenuItem();
			this.mnuPrev = new System.Windows.Forms.MenuItem();
			this.mnuNext = new System.Windows.Forms.MenuItem();
			this.mnuHelp = new System.Windows.Forms.MenuItem();
			this.mnuAbout = new System.Windows.Forms.MenuItem();
			this.lbCHMTitle = new System.Windows.Forms.TextBox();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.mnuTools);
			this.mainMenu1.MenuItems.Add(this.mnuPrev);
			this.mainMenu1.MenuItems.Add(this.mnuNext);
			this.mainMenu1.MenuItems.Add(this.mnuHelp);
			// 
			// mnuTools
			// 
			this.mnuTools.MenuItems.Add(this.mnuClearType);
			this.mnuTools.MenuItems.Add(this.mnuTextSize);
			this.mnuTools.MenuItems.Add(this.mnuFitToWindow);
			this.mnuTools.Text = "Tools";
			// 
			// mnuClearType
			// 
			this.mnuClearType.Text = "ClearType";
			this.mnuClearType.Click += new System.EventHandler(this.mnuClearType_Click);
			// 
			// mnuTextSize
			// 
			this.mnuTextSize.MenuItems.Add(this.mnuSmallest);
			this.mnuTextSize.MenuItems.Add(this.mnuSmall);
			this.mnuTextSize.MenuItems.Add(this.mnuMedium);
			this.mnuTextSize.MenuItems.Add(this.mnuLarge);
			this.mnuTextSize.MenuItems.Add(this.mnuLargest);
			this.mnuTextSize.Text = "Text Size";
			// 
			// mnuSmallest
			// 
			this.mnuSmallest.Text = "Smallest";
			this.mnuSmallest.Click += new System.EventHandler(this.mnuSmallest_Click);
			// 
			// mnuSmall
			// 
			this.mnuSmall.Text = "Small";
			this.mnuSmall.Click += new System.EventHandler(this.mnuSmall_Click);
			// 
			// mnuMedium
			// 
			this.mnuMedium.Text = "Medium";
			this.mnuMedium.Click += new System.EventHandler(this.mnuMedium_Click);
			// 
			// mnuLarge
			// 
			this.mnuLarge.Text = "Large";
			this.mnuLarge.Click += new System.EventHandler(this.mnuLarge_Click);
			// 
			// mnuLargest
			// 
			this.mnuLargest.Text = "Largest";
			this.mnuLargest.Click += new System.EventHandler(this.mnuLargest_Click);
			// 
			// mnuFitToWindow
			// 
			this.mnuFitToWindow.Text = "Fit To Window";
			this.mnuFitToWindow.Click += new System.EventHandler(this.mnuFitToWindow_Click);
			// 
			// mnuPrev
			// 
			this.mnuPrev.Text = " < ";
			this.mnuPrev.Click += new System.EventHandler(this.mnuPrev_Click);
			// 
			// mnuNext
			// 
			this.mnuNext.Text = " > ";
			this.mnuNext.Click += new System.EventHandler(this.mnuNext_Click);
			// 
			// mnuHelp
			// 
			this.mnuHelp.MenuItems.Add(this.mnuAbout);
			this.mnuHelp.Text = "Help";
			// 
			// mnuAbout
			// 
			this.mnuAbout.Text = "About CHMReader.Net";
			this.mnuAbout.Click += new System.EventHandler(this.mnuAbout_Click);
			// 
			// lbCHMTitle
			// 
			this.lbCHMTitle.ReadOnly = true;
			this.lbCHMTitle.Size = new System.Drawing.Size(240, 20);
			this.lbCHMTitle.Text = "textBox1";
			this.lbCHMTitle.WordWrap = false;
			// 
			// HTMLView
			// 
			this.Controls.Add(this.lbCHMTitle);
			this.MaximizeBox = false;
			this.Menu = this.mainMenu1;
			this.MinimizeBox = false;
			this.Text = "CHMReader.NET";
			this.Closed += new System.EventHandler(this.HTMLView_Closed);

		}
		#endregion

		private void mnuAbout_Click(object sender, System.EventArgs e)
		{
			About About = new About();
			About.ShowDialog();
		}

		/// <summary>
		/// The flag is saved as 0 or 1 before it is applied to the check mark and the viewer; the
		/// other Set methods follow the same order.
		/// </summary>
		private void SetClearType(bool bEnableClearType)
		{
			RegistryKey key=Registry.CurrentUser.CreateSubKey("CHMReader");
			key.SetValue(regClearType, Convert.ToInt32(bEnableClearType));
			key.Close();
			
			mnuClearType.Checked	= bEnableClearType;
			HTML.EnableClearType	= bEnableClearType;
		}
		/// <summary>
		/// Toggles from the check mark, which SetClearType keeps equal to the stored value.
		/// </summary>
		private void mnuClearType_Click(object sender, System.EventArgs e)
		{
			SetClearType(!(mnuClearType.Checked));
		}

		private void SetFitToWindow(bool bEnableFitToWindow)
		{
			RegistryKey key=Registry.CurrentUser.CreateSubKey("CHMReader");
			key.SetValue(regFitToWindow, Convert.ToInt32(bEnableFitToWindow));
			key.Close();

			HTML.ShrinkMode			= bEnableFitToWindow;
			mnuFitToWindow.Checked	= bEnableFitToWindow;
		}
		private void mnuFitToWindow_Click(object sender, System.EventArgs e)
		{
			SetFitToWindow(!(mnuFitToWindow.Checked));
		}

		/// <summary>
		/// Levels 0 to 4 map to Smallest through Largest; for example, 3 checks only Large. A
		/// stored value outside 0 to 4 is still saved and passed to the viewer, but it checks no
		/// menu item.
		/// </summary>
		private void SetTextSize(int ZoomLevel)
		{
			RegistryKey key=Registry.CurrentUser.CreateSubKey("CHMReader");
			key.SetValue(regTextSize, ZoomLevel);
			key.Close();

			HTML.ZoomLevel			= ZoomLevel;

			mnuSmallest.Checked		= ZoomLevel==0;
			mnuSmall.Checked		= ZoomLevel==1;
			mnuMedium.Checked		= ZoomLevel==2;
			mnuLarge.Checked		= ZoomLevel==3;
			mnuLargest.Checked		= ZoomLevel==4;
		}
		private void mnuSmallest_Click(object sender, System.EventArgs e)
		{
			SetTextSize(0);
		}

		private void mnuSmall_Click(object sender, System.EventArgs e)
		{
			SetTextSize(1);
		}

		private void mnuMedium_Click(object sender, System.EventArgs e)
		{
			SetTextSize(2);
		}

		private void mnuLarge_Click(object sender, System.EventArgs e)
		{
			SetTextSize(3);
		}

		private void mnuLargest_Click(object sender, System.EventArgs e)
		{
			SetTextSize(4);
		}

		private void mnuPrev_Click(object sender, System.EventArgs e)
		{
			WhereNext=EnumWhereNext.Prev;
			this.Close();
		}

		private void mnuNext_Click(object sender, System.EventArgs e)
		{
			WhereNext=EnumWhereNext.Next;
			this.Close();
		}

		/// <summary>
		/// A link is not followed in place: the form closes and hands the URL back through Link.
		/// </summary>
		private void HTML_HotSpotClick(object sender, OpenNETCF.Windows.Forms.HotSpotClickEventArgs e)
		{
			Link=e.Url;
			WhereNext=EnumWhereNext.Link;
			this.Close();
		}

		private void HTMLView_Closed(object sender, System.EventArgs e)
		{
			this.Close();			
		}

		public void SetAnchor(string Anchor)
		{
			m_Anchor = Anchor;
		}

		/// <summary>
		/// Resets WhereNext, jumps to the pending anchor (empty if none was set since the last page
		/// change), and focuses the viewer so it scrolls there. Then it shows the form modally and
		/// returns ShowDialog's result.
		/// </summary>
		public DialogResult ShowDialogEx()
		{
			WhereNext = EnumWhereNext.Close;
			HTML.JumpAnchor(m_Anchor);
			HTML.Focus();	//For Scroll to anchor
			return base.ShowDialog();
		}
	}
}
