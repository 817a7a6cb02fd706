/*
 * Change category: None, Bugfix, Function or Security, numbered 0 to 3.
 */
namespace Dratalix.CS.ServiceApp
{
	public enum EnumCategory
	{
		None = 0,
		Bugfix = 1,
		Function = 2,
		Security = 3
	}
}
