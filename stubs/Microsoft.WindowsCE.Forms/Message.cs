// Stand-in for Microsoft.WindowsCE.Forms.Message, a window message of a Windows CE device. It is
// only the parameter type of IMessageFilter.PreFilterMessage; no member of it is used.
namespace Microsoft.WindowsCE.Forms
{
	/// <summary>
	/// A window message.
	/// </summary>
	public struct Message
	{
	}
}
