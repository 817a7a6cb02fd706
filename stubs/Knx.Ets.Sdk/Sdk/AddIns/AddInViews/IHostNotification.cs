// Stands in for the host tool's SDK (Knx.Ets.Sdk); not the host's code.
using System.Collections.Generic;

namespace Knx.Ets.Sdk.AddIns.AddInViews
{
    /// <summary>
    /// Notifications an add-in sends to the host.
    /// </summary>
    public interface IHostNotification
    {
        void SelectionChanged(IEnumerable<object> selectedObjects);
        void SetStatusbarText(string textLeft, string textRight);
        void ShowAppHelp();
    }
}
