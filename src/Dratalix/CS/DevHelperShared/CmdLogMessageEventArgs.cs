/*
 * Holds log lines taken from a given list or from separate strings.
 */
using System.Collections.Generic;

namespace Dratalix.CS.DevHelperShared
{
    public class CmdLogMessageEventArgs
    {
        public List<string> Messages { get; set; }
        public CmdLogMessageEventArgs(List<string> _Messages)
        {
            Messages = _Messages;
        }
        public CmdLogMessageEventArgs(params string[] _parameters)
        {
            // The params form copies the strings into a fresh list, so later changes to the passed
            // array do not affect Messages.
            Messages = new List<string>();
            foreach (string s in _parameters)
            {
                Messages.Add(s);
            }
        }
    }
}
