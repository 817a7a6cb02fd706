/*
 * Icon choices for a message box, from None to Import.
 */
namespace Dratalix.CS.KnxEtsAppLibrary.MessageBoxes
{
	public enum MessageBoxImage
	{
		None,
		Information,
		Question,
		Warning,
		Error,
		Secure,
		Lock,
		Progress,
		Import
	}
}
