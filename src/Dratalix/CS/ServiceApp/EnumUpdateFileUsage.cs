/*
 * What an update file covers: application, application with stack, or updater.
 */
namespace Dratalix.CS.ServiceApp
{
	public enum EnumUpdateFileUsage
	{
		Unknown = 0,
		Application = 1,
		ApplicationAndStack = 2,
		Updater = 3
	}
}
