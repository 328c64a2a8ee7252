/*
 * A modal list of IndexTopic titles whose positions match the topic list passed in, so a list
 * index picks the topic directly. Choosing OK with a selection stores that topic in SelectedTopic
 * and closes with OK. Selecting any item runs the same path, so a single tap accepts it.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using HtmlHelp;

namespace CHMReader
{
	/// <summary>
	/// Summary description for TopicsDlg.
	/// </summary>
	public class TopicsDlg : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListBox lbTopics;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		/// <summary>
		/// Stays null unless OK runs while an item is selected.
		/// </summary>
		public  IndexTopic SelectedTopic=null;
		private ArrayList  m_Topics=null;

		public TopicsDlg(ArrayList Topics)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			m_Topics=Topics;
			this.lbTopics.Items.Clear();

			// Adds the titles in list order, which btnOK_Click relies on. An element that is not
			// an IndexTopic makes the foreach throw InvalidCastException.
			foreach(IndexTopic it in m_Topics)
			{
				lbTopics.Items.Add(it.Title);
			}
		}

		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.lbTopics = new System.Windows.Forms.ListBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			// 
			// lbTopics
			// 
			this.lbTopics.Location = new System.Drawing.Point(8, 8);
			this.lbTopics.Size = new System.Drawing.Size(224, 223);
			this.lbTopics.SelectedIndexChanged += new System.EventHandler(this.lbTopics_SelectedIndexChanged);
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(160, 240);
			this.btnOK.Text = "Ok";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(8, 240);
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// TopicsDlg
			// 
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.lbTopics);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Text = "Topics";

		}
		#endregion

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// With nothing selected, OK does nothing and the dialog stays open.
			if(lbTopics.SelectedIndex<0)
				return;
			DialogResult=DialogResult.OK;
			SelectedTopic=(IndexTopic)m_Topics[lbTopics.SelectedIndex];
			this.Close();
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			DialogResult=DialogResult.Cancel;
			this.Close();
		}

		/// <summary>
		/// Selecting an item accepts it immediately.
		/// </summary>
		private void lbTopics_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.btnOK_Click(sender,e);
		}
	}
}
