/*
 * Byte record codes; termination values descend, 9/8/7 for 16/24/32-bit addresses.
 */
namespace Dratalix.CS.ServiceApp
{
	public enum EnumRecordType : byte
	{
		Header = 0,
		Data16 = 1,
		Data24 = 2,
		Data32 = 3,
		RecordCount = 5,
		Termination16 = 9,
		Termination24 = 8,
		Termination32 = 7,
		Invalid = 255
	}
}
