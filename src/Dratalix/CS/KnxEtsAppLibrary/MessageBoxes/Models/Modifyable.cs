using System.ComponentModel;


namespace Dratalix.CS.KnxEtsAppLibrary.MessageBoxes.Models
{
    /// <summary>
    /// This is the base class for models with change notification. Notifications are held back
    /// between BeginUpdate and EndUpdate, and every change, held back or raised, marks the object as
    /// modified.
    /// </summary>
    public abstract class Modifyable : INotifyPropertyChanged
    {

        #region Interface events

        /// <summary>
        /// Event argument of a value of a property has been changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion


        #region Member

        /// <summary>
        /// Determines if a value has been changed.
        /// </summary>
        private bool m_fModified;
        /// <summary>
        /// The read-only flag is only stored and reported back by CheckForReadOnly.
        /// </summary>
        private bool m_fReadOnly;

        /// <summary>
        /// Counter for modifying object using begin and end update.
        /// </summary>
        private int m_nUpdateCounter;

        #endregion


        #region Properties

        /// <summary>
        /// Indicates, if a value has been changed.
        /// True, if a value has been changed, otherwise false.
        /// </summary>
        public bool Modified
        {
            get
            {
                return m_fModified;
            }
            // This setter raises no PropertyChanged.
            set
            {
                if (m_fModified != value)
                {
                    m_fModified = value;
                }
            }
        }

        /// <summary>
        /// Indicates, if a value is readonly
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return m_fReadOnly;
            }
            set
            {
                m_fReadOnly = value;
            }
        }

        #endregion


        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        protected Modifyable()
        {
            // Init
            m_fModified = false;
            m_nUpdateCounter = 0;
        }
        #endregion


        #region Methods

        /// <summary>
        /// Indicates the beginning of an update operation (calling multiple properties)
        /// </summary>
        /// <remarks> Counter is increased </remarks>
        public void BeginUpdate()
        {
            // Calls can be nested. Notifications stay suppressed until each BeginUpdate has been
            // matched by an EndUpdate.
            ++m_nUpdateCounter;
        }

        /// <summary>
        /// Determines whether the notification event will fire or not.
        /// </summary>
        /// <returns>Increased counter is greater than zero</returns>
        private bool IsUpdating()
        {
            return m_nUpdateCounter > 0;
        }

        /// <summary>
        /// Indicates the end of an update operation (calling multiple properties)
        /// </summary>
        /// <remarks> Counter is decreased </remarks>
        public void EndUpdate()
        {
            // The counter never goes below zero, so an extra EndUpdate has no effect. Reaching
            // zero does not raise the notifications that were held back.
            if (m_nUpdateCounter > 0)
            {
                --m_nUpdateCounter;
            }
        }

        /// <summary>
        /// Checks whether any property has changed since the last call of CheckForModification().
        /// </summary>
        /// <returns>True, if any value has been changed, otherwise false.</returns>
        public virtual bool CheckForModification()
        {
            return Modified;
        }

        /// <summary>
        /// Checks if the read-only flag is set.
        /// </summary>
        public virtual bool CheckForReadOnly()
        {
            return ReadOnly;
        }

        /// <summary>
        /// Clear any modified property flags
        /// </summary>
        /// <remarks> In fact, sets the Modified property to false, thus clearing the modified flag.</remarks>
        public virtual void ClearModified()
        {
            Modified = false;
        }


        /// <summary>
        /// Calls PropertyChanged event
        /// </summary>
        /// <param name="info">Name of the property, with changed value</param>
        protected virtual void NotifyPropertyChanged(string info)
        {
            // Any change marks the object as modified until ClearModified is called, also inside an
            // update bracket, where only the notification is held back.
            m_fModified = true;
            if (0 < m_nUpdateCounter) return;

            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }


        /// <summary>
        /// Calls PropertyChanged event
        /// </summary>
        protected virtual void NotifyPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // This is the same rule as the string overload: Modified is set, and while updating,
            // nothing is raised.
            m_fModified = true;
            if (IsUpdating())
            {
                return;
            }

            if (PropertyChanged != null)
            {
                PropertyChanged(sender, e);
            }
        }

        #endregion

    }
}
