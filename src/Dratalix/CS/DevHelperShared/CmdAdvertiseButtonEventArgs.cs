/*
 * Event data announcing a button control with its text, alongside the shared control type, name
 * and counter.
 */
namespace Dratalix.CS.DevHelperShared
{
    public class CmdAdvertiseButtonEventArgs : CmdControlEventArgs
    {
        public string Text { get; set; }
        public CmdAdvertiseButtonEventArgs(string _Type, string _Name, uint _FunctionCounter, string _Text) : base (_Type, _Name, _FunctionCounter)
        {
            Text = _Text;
        }
    }
}
