/*
 * Load status of the device cache: Unknown, Loading or Loaded.
 */
namespace Dratalix.CS.ServiceApp
{
	public enum EnumDevicesCacheState
	{
		Unknown = 0,
		Loading = 1,
		Loaded = 2
	}
}
