// Stands in for the host tool's SDK (Knx.Ets.Sdk); not the host's code.
using System;

namespace Knx.Ets.Sdk.AddIns.AddInViews.EventArguments
{
    /// <summary>
    /// Status bar event data of the host. The adapter layer imports this namespace; nothing reads the type.
    /// </summary>
    public class StatusbarTextEventArgs : EventArgs
    {
    }
}
