/*
 * Form of S-record data: Raw 0 or Xml 1.
 */
namespace Dratalix.CS.ServiceApp
{
	public enum EnumSRecDataFormat
	{
		Raw = 0,
		Xml = 1
	}
}
