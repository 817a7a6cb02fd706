/*
 * Enumerates three actions: show a welcome view, check devices now, or check them later.
 */
namespace Dratalix.CS.ServiceApp.Events
{
	public enum CheckDevicesWideViewAction
	{
		ShowWelcomeView,
		CheckDevicesNow,
		CheckDevicesLater
	}
}
