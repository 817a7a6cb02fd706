// Stands in for the host tool's SDK (Knx.Ets.Sdk); not the host's code.
using System;
using System.Collections.Generic;
using System.Linq;
using Knx.Ets.Sdk.AddIns.AddInViews.EventArguments;

namespace Knx.Ets.Sdk.AddIns.AddInViews
{
    /// <summary>
    /// Keeps what the add-in tells the host (selection, status bar text, help requests) and reports status bar
    /// changes, so a host window can show them.
    /// </summary>
    public class HostNotification : IHostNotification
    {
        public IList<object> SelectedObjects { get; private set; } = new List<object>();
        public string StatusbarTextLeft { get; private set; }
        public string StatusbarTextRight { get; private set; }
        public int AppHelpRequests { get; private set; }
        public event EventHandler<StatusbarTextEventArgs> StatusbarTextChanged;
        public void SelectionChanged(IEnumerable<object> selectedObjects) { SelectedObjects = selectedObjects.ToList(); }

        public void SetStatusbarText(string textLeft, string textRight)
        {
            StatusbarTextLeft = textLeft;
            StatusbarTextRight = textRight;
            StatusbarTextChanged?.Invoke(this, new StatusbarTextEventArgs(textLeft, textRight));
        }

        public void ShowAppHelp() { AppHelpRequests++; }
    }
}
