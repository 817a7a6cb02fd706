/*
 * Abstraction over the clipboard with a single text-setting method.
 */
namespace Dratalix.CS.ServiceApp
{
	public interface IClipboard
	{
		void SetText(string _sText);
	}
}
