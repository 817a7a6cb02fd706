using System.Linq;
using System.Windows;

namespace Dratalix.CS.ServiceApp
{
	/// <summary>
	/// Wrapper class used to decouple EtsApi layers from native calls.
	/// </summary>
	public class CSClipboardWrapper : IClipboard
	{
		public CSClipboardWrapper()
		{

		}
		public void SetText(string _sText)
		{
			// WPF Clipboard must be called on an STA thread; a null or failed clipboard access
			// throws from here.
			Clipboard.SetData(DataFormats.Text, _sText);
		}
	};
}
