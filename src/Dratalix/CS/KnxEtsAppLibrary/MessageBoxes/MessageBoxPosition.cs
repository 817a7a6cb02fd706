/*
 * Where a message box is placed: not centered, screen center or owner center.
 */
namespace Dratalix.CS.KnxEtsAppLibrary.MessageBoxes
{
	public enum MessageBoxPosition
	{
		NoCenter,
		CenterScreen,
		CenterOwner
	}
}
