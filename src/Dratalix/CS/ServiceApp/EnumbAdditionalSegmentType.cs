/*
 * Byte codes 10 and 11 for the two additional segment types.
 */
namespace Dratalix.CS.ServiceApp
{
	public enum EnumbAdditionalSegmentType : byte
	{
		RelativeAlloc = 10,
		DataRelativeAlloc = 11
	}
}
