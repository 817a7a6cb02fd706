/*
 * Byte state of an S-record block: Opened 0 or Terminated 1.
 */
namespace Dratalix.CS.ServiceApp
{
	public enum EnumSRecordBlockState : byte
	{
		Opened = 0,
		Terminated = 1
	}
}
