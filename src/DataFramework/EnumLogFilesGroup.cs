/*
 * Enumerates log file groups; only None and Ets are defined.
 */
namespace DataFramework
{
	public enum EnumLogFilesGroup : int
	{
		None	= 0,
		Ets		= 2,
	}
}
