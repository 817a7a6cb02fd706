/*
 * Forwards each host notification call from this namespace's IHostNotification to the wrapped SDK
 * host notification object with the arguments unchanged. The adapter keeps no state of its own
 * besides that reference, and RawObject hands the reference back to code that needs the SDK type.
 */
using System.Collections.Generic;

namespace DranoTra.Ets.Sdk.AddIns.AddInViews
{
	public class HostNotificationAdapter : IHostNotification
	{
		private global::Knx.Ets.Sdk.AddIns.AddInViews.IHostNotification m_hostNotification;
		public HostNotificationAdapter(global::Knx.Ets.Sdk.AddIns.AddInViews.IHostNotification _hostNotification) { m_hostNotification = _hostNotification; }
		public global::Knx.Ets.Sdk.AddIns.AddInViews.IHostNotification RawObject { get { return m_hostNotification; } }
		public void SelectionChanged(IEnumerable<object> selectedObjects) { m_hostNotification.SelectionChanged(selectedObjects); }
		public void SetStatusbarText(string textLeft, string textRight) { m_hostNotification.SetStatusbarText(textLeft, textRight); }
		public void ShowAppHelp() { m_hostNotification.ShowAppHelp(); }
	}
}
