/*
 * Kind of loaded firmware: None, Downdate or Update, numbered 0 to 2.
 */
namespace Dratalix.CS.ServiceApp
{
	public enum EnumLoadedFirmwareType
	{
		None = 0,
		Downdate = 1,
		Update = 2
	}
}
