/*
 * Carries the text entered in an input box and whether the box was cancelled; both are fixed at
 * construction.
 */
namespace Dratalix.CS.KnxEtsAppLibrary.MessageBoxes
{
	public class InputBoxResult
	{
		public string Text
		{
			get;
			private set;
		}

		public bool Cancelled
		{
			get;
			private set;
		}

		public InputBoxResult(string _sText)
			: this(false, _sText)
		{
		}

		public InputBoxResult(bool _fCanceled, string _sText)
		{
			this.Cancelled = _fCanceled;
			this.Text = _sText;
		}
	}
}
