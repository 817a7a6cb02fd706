/*
 * Carries no data, so only its type distinguishes it.
 */
namespace Dratalix.CS.DevHelperShared
{
    public class CmdCountDevicesEventArgs
    {
        public CmdCountDevicesEventArgs() {
        }
    }
}
