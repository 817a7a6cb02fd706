// Stands in for the host tool's SDK (Knx.Ets.Sdk); not the host's code.
using System;

namespace Knx.Ets.Sdk.Network
{
    /// <summary>
    /// A network parameter response received on the bus.
    /// </summary>
    public class NetworkParameterEventArguments : EventArgs
    {
        public ushort SourceAddress { get; }
        public ushort TargetAddress { get; }
        public ushort ObjectType { get; }
        public ushort PropertyId { get; }
        public byte[] TestInfo { get; }
        public bool IsSystem { get; }
        public byte[] TestResult { get; }
    }
}
