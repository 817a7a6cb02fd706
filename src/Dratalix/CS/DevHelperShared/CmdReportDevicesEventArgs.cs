/*
 * Event data carrying a device count as an unsigned number.
 */
namespace Dratalix.CS.DevHelperShared
{
    public class CmdReportDevicesEventArgs
    {
        public uint Count { get; set; }
        public CmdReportDevicesEventArgs(uint _Count) {
            Count = _Count;
        }
    }
}
