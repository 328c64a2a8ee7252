/*
 * A fixed dialog, 240 by 72 pixels inside, with maximize and minimize turned off, that shows the
 * title label above an OK button whose click closes the window.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CHMReader
{
	/// <summary>
	/// Shows the program's title; OK closes it.
	/// </summary>
	public class About : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lbTitle;
		private System.Windows.Forms.Button btnOK;

		public About()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			// The label and button sit in Controls, so the base Form disposes them along with
			// itself.
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.lbTitle = new System.Windows.Forms.Label();
			this.btnOK = new System.Windows.Forms.Button();
			// 
			// lbTitle
			// 
			this.lbTitle.Location = new System.Drawing.Point(8, 8);
			this.lbTitle.Size = new System.Drawing.Size(224, 20);
			this.lbTitle.Text = "CHMReader.Net";
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(160, 40);
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// About
			// 
			this.ClientSize = new System.Drawing.Size(240, 72);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.lbTitle);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Text = "About";

		}
		#endregion

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
	}
}
