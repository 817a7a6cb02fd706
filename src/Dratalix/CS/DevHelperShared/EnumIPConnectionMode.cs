/*
 * Which IP interfaces to use: LocalHost, Selected or AllLocal; Unknown is -1.
 */
namespace Dratalix.CS.DevHelperShared
{
	public enum EnumIPConnectionMode
	{
		Unknown = -1,
		LocalHost = 0,
		Selected = 1,
		AllLocal = 2
	}
}
