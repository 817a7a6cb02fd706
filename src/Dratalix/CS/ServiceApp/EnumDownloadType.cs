/*
 * Download mode: load and activate (0) or load only (1).
 */
namespace Dratalix.CS.ServiceApp
{
	public enum EnumDownloadType
	{
		dtLoadAndActivate = 0,
		dtLoad = 1
	}
}
