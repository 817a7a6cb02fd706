/*
 * Event data for showing a box: its title, placement mode, owner window, whether cancel is
 * offered, and a callback that the view OnShow handlers hand to the new window.
 */
using System;
using System.Windows;

namespace Dratalix.CS.KnxEtsAppLibrary.MessageBoxes
{
    public class MessageBoxEventArgs : EventArgs
    {
        public string Title
        {
            get;
            set;
        }

        public MessageBoxPosition Position
        {
            get;
            set;
        }

        public Window Owner
        {
            get;
            set;
        }

        public bool CanBeCanceled
        {
            get;
            set;
        }

        public Action OperationOnClosing
        {
            get;
            set;
        }
    }
}
