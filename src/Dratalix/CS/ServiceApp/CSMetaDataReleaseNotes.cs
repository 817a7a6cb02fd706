using System.Linq;


namespace Dratalix.CS.ServiceApp {
	/// <summary>
	/// This class is used to hold release notes and app version to validate
	/// if the app is updated sometime later. If the metadata verion differs
	/// from the current installed version, the release notes are displayed
	/// on startup.
	/// </summary>
	public class CSMetaDataReleaseNotes {
		private readonly string m_sAppVersion;
		private readonly CSLanguageDependentMetaReleaseNotes m_releaseNotes;
		/// <summary>
		/// All three fields are fixed at construction; a new instance is needed to change any of
		/// them.
		/// </summary>
		private readonly bool m_fIsLatestVersion;

		public string AppVersion { get { return m_sAppVersion; } }

		public CSLanguageDependentMetaReleaseNotes ReleaseNotes { get { return m_releaseNotes; } }

		public bool IsLatestVersion { get { return m_fIsLatestVersion; } }

		/// <summary>
		/// The default has no release notes, so ReleaseNotes can be null.
		/// </summary>
		public CSMetaDataReleaseNotes() : this(string.Empty, null, false) { }

		public CSMetaDataReleaseNotes(string _sAppVersion, CSLanguageDependentMetaReleaseNotes _releaseNotes, bool _fIsLatestVersion) {
			m_sAppVersion = _sAppVersion;
			m_releaseNotes = _releaseNotes;
			m_fIsLatestVersion = _fIsLatestVersion;
		}
	}
}
