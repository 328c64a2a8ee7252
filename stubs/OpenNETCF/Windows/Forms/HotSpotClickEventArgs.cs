// Stand-in for OpenNETCF.Windows.Forms.HotSpotClickEventArgs, the data of the HTML view control's
// HotSpotClick event.
using System;

namespace OpenNETCF.Windows.Forms
{
	/// <summary>
	/// The link that was clicked.
	/// </summary>
	public class HotSpotClickEventArgs : EventArgs
	{
		private string m_Url;

		public HotSpotClickEventArgs(string Url)
		{
			m_Url = Url;
		}

		/// <summary>
		/// The link's href as the page writes it.
		/// </summary>
		public string Url
		{
			get { return m_Url; }
		}
	}
}
