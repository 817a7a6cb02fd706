/*
 * Button sets for an input box: OK alone or OK with Cancel.
 */
namespace Dratalix.CS.KnxEtsAppLibrary.MessageBoxes
{
	public enum InputBoxButton
	{
		OK,
		OKCancel
	}
}
