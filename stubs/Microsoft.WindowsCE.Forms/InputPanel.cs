// Stand-in for Microsoft.WindowsCE.Forms.InputPanel, the soft input panel (the on-screen keyboard)
// of a Windows CE device. No panel is shown here: Enabled records the state and raises
// EnabledChanged, and VisibleDesktop is the screen's working area, less the panel while it is up.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.WindowsCE.Forms
{
	/// <summary>
	/// The device's soft input panel.
	/// </summary>
	public class InputPanel : System.ComponentModel.Component
	{
		/// <summary>
		/// The height of the panel on a Pocket PC screen, in pixels.
		/// </summary>
		private const int PanelHeight = 80;

		private bool m_Enabled = false;

		/// <summary>
		/// Raised when Enabled changes.
		/// </summary>
		public event EventHandler EnabledChanged;

		/// <summary>
		/// Whether the panel is up.
		/// </summary>
		public bool Enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value)
					return;
				m_Enabled = value;
				if (EnabledChanged != null)
					EnabledChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// The part of the screen that the panel leaves free.
		/// </summary>
		public Rectangle VisibleDesktop
		{
			get
			{
				Rectangle rect = Screen.PrimaryScreen.WorkingArea;
				if (m_Enabled)
					rect.Height -= PanelHeight;
				return rect;
			}
		}
	}
}
