using System.Collections.Generic;

namespace DranoTra.Ets.Sdk.AddIns.AddInViews
{
	/// <summary>
	/// Notifications from the add-in to the host.
	/// </summary>
	public interface IHostNotification
	{
		void SelectionChanged(IEnumerable<object> selectedObjects);
		void SetStatusbarText(string textLeft, string textRight);
		void ShowAppHelp();
	}
}
