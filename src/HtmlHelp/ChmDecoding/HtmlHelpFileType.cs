/*
 * Identifies which kind of HTML Help file is handled: CHM, CHI, CHQ or CHW.
 */
namespace HtmlHelp.ChmDecoding
{
	internal enum HtmlHelpFileType
	{
		CHM,
		CHI,
		CHQ,
		CHW
	}
}
