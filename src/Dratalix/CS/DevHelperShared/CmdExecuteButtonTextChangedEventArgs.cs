/*
 * Event data reporting new text for a button control, together with the shared control type, name
 * and function counter.
 */
namespace Dratalix.CS.DevHelperShared
{
    public class CmdExecuteButtonTextChangedEventArgs : CmdControlEventArgs
    {
        public string Text { get; set; }
        public CmdExecuteButtonTextChangedEventArgs(string _Type, string _Name, uint _FunctionCounter, string _Text) : base(_Type, _Name, _FunctionCounter)
        {
            Text = _Text;
        }
    }
}
