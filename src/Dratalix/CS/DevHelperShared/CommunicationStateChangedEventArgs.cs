/*
 * An EventArgs subclass that carries the new communication state to handlers of a state-change
 * event.
 */
using System;


namespace Dratalix.CS.DevHelperShared
{
    public class CommunicationStateChangedEventArgs : EventArgs
    {
        public EnumCommunicationState CommunicationState { get; set; }

        public CommunicationStateChangedEventArgs(EnumCommunicationState _communicationState)
        {
            CommunicationState = _communicationState;
        }
    }
}
