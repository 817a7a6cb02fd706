/*
 * Event data reporting a combo box's new selected index. The value is stored as given, with no
 * range check.
 */
namespace Dratalix.CS.DevHelperShared
{
    public class CmdExecuteComboBoxSelIndexChangedEventArgs : CmdControlEventArgs
    {
        public int SelectedIndex { get; set; }
        public CmdExecuteComboBoxSelIndexChangedEventArgs(string _Type, string _Name, uint _FunctionCounter, int _SelectedIndex) : base(_Type, _Name, _FunctionCounter)
        {
            SelectedIndex = _SelectedIndex;
        }
    }
}
