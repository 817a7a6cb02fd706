/*
 * Button combinations a message box can show, from OK to YesNoCancel.
 */
namespace Dratalix.CS.KnxEtsAppLibrary.MessageBoxes
{
	public enum MessageBoxButton
	{
		OK,
		OKCancel,
		YesNo,
		YesNoCancel
	}
}
