/*
 * Event data reporting a replacement item list for a combo box. The list is kept by reference, not
 * copied.
 */
using System.Collections.Generic;

namespace Dratalix.CS.DevHelperShared
{
    public class CmdExecuteComboBoxItemsChangedEventArgs : CmdControlEventArgs
    {
        public List<string> Items { get; set; }
        public CmdExecuteComboBoxItemsChangedEventArgs(string _Type, string _Name, uint _FunctionCounter, List<string> _Items) : base(_Type, _Name, _FunctionCounter)
        {
            Items = _Items;
        }
    }
}
