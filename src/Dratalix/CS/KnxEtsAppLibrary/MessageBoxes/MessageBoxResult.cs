/*
 * Result of a message box: Ok, Cancel, Yes or No.
 */
namespace Dratalix.CS.KnxEtsAppLibrary.MessageBoxes
{
	public enum MessageBoxResult
	{
		Ok,
		Cancel,
		Yes,
		No,
	}
}
