/*
 * Event data announcing a combo box control with its item list and selected index.
 */
using System.Collections.Generic;

namespace Dratalix.CS.DevHelperShared
{
    public class CmdAdvertiseComboBoxEventArgs : CmdControlEventArgs
    {
        public CmdAdvertiseComboBoxEventArgs(string _Type, string _Name, uint _FunctionCounter, int _SelectedIndex, List<string> _Items) : base(_Type, _Name, _FunctionCounter)
        {
            SelectedIndex = _SelectedIndex;
            // The caller's list is stored by reference, so later changes to it show through Items.
            Items = _Items;
        }
        public int SelectedIndex { get; set; }
        public List<string> Items { get; set; }
    }
}
