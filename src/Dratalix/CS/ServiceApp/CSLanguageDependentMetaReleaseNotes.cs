/*
 * Holds the changelog lines and release-note lines for one language, keyed by a language
 * identifier string. Both lists are plain settable properties, so callers can edit them in place
 * or replace them whole.
 */
namespace Dratalix.CS.ServiceApp
{
    #region Using

    using System;
    using System.Collections.Generic;

    #endregion Using

    public class CSLanguageDependentMetaReleaseNotes
    {
        #region Member

        private string          m_sLanguageId;          // Language identification (e.g. "de", "en",...)
        private List<string>    m_liChangelog;          // List of changelog strings
        private List<string>    m_liReleaseNotes;       // List of release note strings

        #endregion Member

        #region Properties

        public string LanguageId
        {
            get { return m_sLanguageId; }
            set { m_sLanguageId = value; }
        }

        public List<string> Changelog
        {
            get { return m_liChangelog; }
            set { m_liChangelog = value; }
        }

        public List<string> ReleaseNotes
        {
            get { return m_liReleaseNotes; }
            set { m_liReleaseNotes = value; }
        }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Starts with an empty language id and two new empty lists, so Changelog and ReleaseNotes
        /// are non-null until a caller assigns null.
        /// </summary>
        public CSLanguageDependentMetaReleaseNotes() : this(String.Empty, new List<string>(), new List<string>()) 
        {
        }

        /// <summary>
        /// Stores the given list references without copying them or checking for null, so the
        /// caller and this object share the same lists.
        /// </summary>
        public CSLanguageDependentMetaReleaseNotes(string _sLanguageId, List<string> _liChangelog, List<string> _liReleaseNotes)
        {
            this.LanguageId = _sLanguageId;
            this.Changelog = _liChangelog;
            this.ReleaseNotes = _liReleaseNotes;
        }

        #endregion Constructors
    }
}
