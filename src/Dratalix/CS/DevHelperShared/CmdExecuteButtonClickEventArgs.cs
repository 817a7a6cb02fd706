/*
 * Event data for a click on a named button control, with a list of additional strings that is
 * stored by reference.
 */
using System.Collections.Generic;

namespace Dratalix.CS.DevHelperShared
{
    public class CmdExecuteButtonClickEventArgs  : CmdControlEventArgs 
    {
        public List<string> AdditionalInfo { get; set; }
        public CmdExecuteButtonClickEventArgs(string _Type, string _Name, uint _FunctionCounter, List<string> _AdditionalInfo) : base(_Type, _Name, _FunctionCounter)
        {
            AdditionalInfo = _AdditionalInfo;
        }
    }
}
