using System.Windows;

namespace Dratalix.CS.DevHelperShared
{
    // For defining your own routed event:
    // http://msdn.microsoft.com/en-us/library/ms752308.aspx
    // ... this passes arbitrary number of values in the message.

    // Note: "Use of routed events is recommended in WPF for virtually any Command. ...
    // There are some cases in which Command implementations do not use routed events. 
    // For example, a Command may be limited to cross-process scenarios, and thus 
    // interprocess messaging mechanisms are used."
    // http://msdn.microsoft.com/en-us/library/ms752308.aspx#Routed_Event_Alternatives_and_Guidelines

    public abstract class CmdControlEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// The base class for control messages, identified by type, name and a function counter.
        /// </summary>
        public string ControlType { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// The counter links a command to its matching CmdAcknowledgeFunctionEventArgs through
        /// AckFunctionCounter.
        /// </summary>
        public uint FunctionCounter { get; set; }

        /// <summary>
        /// No routed event is set here, so the RoutedEvent must be assigned before the args are
        /// raised.
        /// </summary>
        public CmdControlEventArgs(string _Type, string _Name, uint _FunctionCounter)
        {
            ControlType     = _Type;
            Name            = _Name;
            FunctionCounter = _FunctionCounter;
        }
    }
}
