using System;

namespace Dratalix.CS.DevHelperShared
{
    /// <summary>
    /// Sent by each end once the TCP channel is up; carries a short text naming the sender.
    /// </summary>
    public class CmdConnectionEstablishedEventArgs : EventArgs
    {
        public string Info { get; set; }

        public CmdConnectionEstablishedEventArgs(string _sInfo)
        {
            Info = _sInfo;
        }
    }
}
