using Microsoft.WindowsCE.Forms;

namespace OpenNETCF.Windows.Forms
{
	/// <summary>
	/// Summary description for IMessageFilter.
	/// </summary>
	public interface IMessageFilter
	{
		/// <summary>
		/// Passed by reference, so an implementation can change the message in place.
		/// </summary>
		bool PreFilterMessage(ref Message m);
	}
}
