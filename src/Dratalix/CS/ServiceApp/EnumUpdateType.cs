/*
 * Whether a download updates automatically (0) or waits for a manual update (1).
 */
namespace Dratalix.CS.ServiceApp
{
	public enum EnumUpdateType
	{
		DownloadAndAutoUpdate = 0,
		DownloadAndManualUpdate = 1
	}
}
