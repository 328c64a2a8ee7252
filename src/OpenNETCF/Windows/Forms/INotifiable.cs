using System;

namespace OpenNETCF.Windows.Forms
{
	/// <summary>
	/// Summary description for INotifiable.
	/// </summary>
	public interface INotifiable
	{
		/// <summary>
		/// Receives a raw pointer; the implementer must know the layout behind it.
		/// </summary>
		void Notify(IntPtr notifydata);
	}
}
