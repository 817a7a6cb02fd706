/*
 * Holds the text of an input box and stores a new value only if an optional predicate accepts it.
 * A rejected value leaves the text unchanged, clears the last-check flag and leaves the Text
 * setter as an exception. Accepted changes go out through Modifyable, which marks the model
 * modified and holds the events back during BeginUpdate.
 */
using System;
using System.ComponentModel;


namespace Dratalix.CS.KnxEtsAppLibrary.MessageBoxes.Models
{
    public class InputBoxModel : Modifyable
    {
        #region Internal members

        private string m_sText;
        private Predicate<string> m_predicate;
        private bool m_fLastCheckTextWasSuccessful;

        #endregion


        #region Constructor

        public InputBoxModel()
        {
            // The model starts with empty text and no predicate, and reports its last check as
            // passed because nothing has been checked yet.
            m_sText = string.Empty;
            m_predicate = null;
            m_fLastCheckTextWasSuccessful = true;
        }

        #endregion


        #region Properties

        public string Text
        {
            get
            {
                return m_sText;
            }
            set
            {
                // The check runs before the comparison, so assigning the current text again still
                // runs the predicate. The out argument aliases the field, so a failure is recorded
                // even though the exception then leaves the setter.
                CheckText(value, m_predicate, out m_fLastCheckTextWasSuccessful);

                if (m_sText != value && true == m_fLastCheckTextWasSuccessful)
                {
                    m_sText = value;
                    RaisePropertyChanged("Text");
                }
            }
        }

        public Predicate<string> Predicate
        {
            get
            {
                return m_predicate;
            }
            set
            {
                // Replacing the predicate does not check the current Text again; only the next
                // assignment to Text is checked.
                if (m_predicate != value)
                {
                    m_predicate = value;
                    RaisePropertyChanged("Predicate");
                }
            }
        }

        public bool LastCheckTextWasSuccessful
        {
            get
            {
                return m_fLastCheckTextWasSuccessful;
            }
            private set
            {
                if (m_fLastCheckTextWasSuccessful != value)
                {
                    m_fLastCheckTextWasSuccessful = value;
                    RaisePropertyChanged("LastCheckTextWasSuccessful");
                }
            }
        }

        #endregion


        #region Private methods

        private void CheckText(string _sText, Predicate<string> _predicate, out bool _fValid)
        {
            _fValid = true;

            if (_predicate == null)
            {
                return;
            }

            try
            {
                // A predicate can reject by returning false or by throwing. A false result is
                // turned into an exception here so that both paths end in the catch below.
                if (!_predicate(_sText))
                {
                    throw new Exception("Fallback: Predicate has to throw an exception when the value ist not valid!");
                }
            }
            catch (Exception)
            {
                _fValid = false;

                // Rethrowing passes the predicate's own exception, or the one raised above, to the
                // caller of the Text setter.
                throw;
            }
        }


        private void RaisePropertyChanged(string _sPropertyName)
        {
            NotifyPropertyChanged(
                this,
                new PropertyChangedEventArgs(_sPropertyName)
                );
        }

        #endregion
    }
}
