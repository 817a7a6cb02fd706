/*
 * Cloud update status: unknown, updating, updated or offline, numbered 0 to 3.
 */
namespace Dratalix.CS.ServiceApp
{
	public enum CSECloudUpdateState
	{
		cusUnknown = 0,
		cusUpdating = 1,
		cusUpdated = 2,
		cusOffline = 3
	}
}
