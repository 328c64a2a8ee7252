using System;

namespace OpenNETCF.Windows.Forms
{
	/// <summary>
	/// Provides an interface to expose an object that represents a Win32 window.
	/// (NOTE: CF interface to .NET interface of same name)
	/// </summary>
	public interface IWin32Window
	{
		/// <summary>
		/// The Win32 HWND.
		/// </summary>
		IntPtr Handle { get; }
	}
}
