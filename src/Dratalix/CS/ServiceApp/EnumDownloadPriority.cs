/*
 * Download priority with two levels, Low 0 and Hight 1.
 */
namespace Dratalix.CS.ServiceApp
{
	public enum EnumDownloadPriority
	{
		Low = 0,
		Hight = 1
	}
}
