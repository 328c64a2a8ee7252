using System;

namespace OpenNETCF.Win32
{
	/// <summary>
	/// The NMHDR structure contains information about a notification message.
	/// (WM_NOTIFY message)
	/// </summary>
	public struct NMHDR 
	{
		/// <summary>
		/// Field order mirrors the native NMHDR layout; keep it unchanged for marshalling.
		/// </summary>
		public IntPtr hwndFrom; // window handle of control sending message 
		public int idFrom;      // identifier of control sending message
		public OpenNETCF.Win32.Win32Window.NotificationMessage code; // notification code
	}
}
