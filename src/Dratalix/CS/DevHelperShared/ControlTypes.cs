/*
 * Shared string constants naming the Button and ComboBox control types.
 */
namespace Dratalix.CS.DevHelperShared
{
	public static class ControlTypes
	{
		public const string sctBUTTON = "Button";
		public const string sctCOMBOBOX = "ComboBox";
	}
}
