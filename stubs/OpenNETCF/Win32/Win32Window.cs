// Stand-in for OpenNETCF.Win32.Win32Window, the Smart Device Framework's native window calls. Only
// its NotificationMessage enum, the type of NMHDR.code, is used, and none of its values.
namespace OpenNETCF.Win32
{
	/// <summary>
	/// Native window calls.
	/// </summary>
	public class Win32Window
	{
		/// <summary>
		/// Notification codes of WM_NOTIFY.
		/// </summary>
		public enum NotificationMessage
		{
		}
	}
}
