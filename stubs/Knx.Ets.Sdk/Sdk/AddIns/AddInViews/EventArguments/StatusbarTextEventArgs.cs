// Stands in for the host tool's SDK (Knx.Ets.Sdk); not the host's code.
using System;

namespace Knx.Ets.Sdk.AddIns.AddInViews.EventArguments
{
    /// <summary>
    /// The status bar texts an add-in set (HostNotification.StatusbarTextChanged).
    /// </summary>
    public class StatusbarTextEventArgs : EventArgs
    {
        public StatusbarTextEventArgs(string _sTextLeft, string _sTextRight)
        {
            TextLeft = _sTextLeft;
            TextRight = _sTextRight;
        }

        public string TextLeft { get; }
        public string TextRight { get; }
    }
}
