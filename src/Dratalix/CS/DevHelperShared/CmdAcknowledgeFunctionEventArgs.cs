/*
 * Event data that acknowledges a control function. It carries the acknowledged function counter
 * and a success flag, on top of the shared control type, name and counter.
 */
namespace Dratalix.CS.DevHelperShared
{
    public class CmdAcknowledgeFunctionEventArgs : CmdControlEventArgs
    {
        public uint AckFunctionCounter { get; set; }
        public bool OK { get; set; }
        
        public CmdAcknowledgeFunctionEventArgs(string _Type, string _Name, uint _FunctionCounter, uint _AckFunctionCounter, bool _OK) : base(_Type, _Name, _FunctionCounter)
        {
            AckFunctionCounter = _AckFunctionCounter;
            OK = _OK;
        }
    }
}
