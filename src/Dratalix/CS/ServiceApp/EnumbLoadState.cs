/*
 * Load state byte codes 0 to 5, from Unloaded to LoadCompleting.
 */
namespace Dratalix.CS.ServiceApp
{
	public enum EnumbLoadState : byte
	{
		Unloaded = 0,
		Loaded = 1,
		Loading = 2,
		Error = 3,
		Unloading = 4,
		LoadCompleting = 5
	}
}
