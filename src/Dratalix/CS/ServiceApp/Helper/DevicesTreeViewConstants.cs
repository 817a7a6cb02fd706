/*
 * Holds shared constants for the devices tree view: two tooltip integers and the tag name of a
 * firmware text block.
 */
namespace Dratalix.CS.ServiceApp.Helper
{
	public static class DevicesTreeViewConstants
	{
		#region Constants


		public const int	 						nTOOLTIP_START = 6;
		public const int	 						nTOOLTIP_WIDTH = 3;

		// Names for tags of different elements
		public const string							sTAG_TEXTBLOCK_FIRMWARE = "TextBlockFirmware";

		#endregion
	}
}
