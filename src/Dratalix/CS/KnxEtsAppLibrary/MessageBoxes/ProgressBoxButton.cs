/*
 * Whether a progress box shows no button or a Cancel button.
 */
namespace Dratalix.CS.KnxEtsAppLibrary.MessageBoxes
{
	public enum ProgressBoxButton
	{
		None,
		Cancel
	}
}
