/*
 * Selects the configuration scope: Global is 0, User is 1.
 */
namespace Dratalix.CS.ServiceApp
{
	public enum EnumConfigType
	{
		Global = 0,
		User = 1
	}
}
