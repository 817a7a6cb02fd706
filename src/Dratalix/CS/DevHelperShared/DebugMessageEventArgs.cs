using System;

namespace Dratalix.CS.DevHelperShared {
  //Define a class to send results
  public class DebugMessageEventArgs : EventArgs {
    /// <summary>
    /// Settable, so a listener can change or clear the message after construction.
    /// </summary>
    public string Message { get; set; }
    /// <summary>
    /// Null is accepted and stored as is; no check is made.
    /// </summary>
    public DebugMessageEventArgs(String _sMessage) {
      Message = _sMessage;
    }
  }
}
