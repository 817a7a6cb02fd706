/*
 * Declares log file categories and the contract for a component that imports log files from paths
 * or a directory, reports progress through ProgressChanged, can cancel and reset an import, and
 * exports lists of LogDataBase to a CSV file.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace DataFramework
{
 /// <summary>
 /// The <see cref="LogFileType"/>.
 /// </summary>
	public enum LogFileType
	{
		Standard = 0,
		KnxRfStack,
		Messages,
		Externals,
		Installation,

		/// <summary>
		/// Numbering jumps from 4 to 10, so EtsStandard is 10 and EtsTel 11; code that converts
		/// stored integers must use these values, not the position in the list.
		/// </summary>
		EtsStandard = 10,
		EtsTel,
	}

 /// <summary>
 /// The <see cref="ILogFilesManager"/>.
 /// </summary>
	public interface ILogFilesManager
	{
		event ProgressChangedEventHandler ProgressChanged;

		string LogFilesDirectory { get; }

		LogFilesEtsStandard LogFilesEtsStandard { get; }

		bool Modified { get; set; }
		bool ProgressChangedRegistered { get; }

		void CancelImport();
		void CancelImportReset();
		void Clear();
		bool ExportToCsvFile(string _sCsvFilePath, List<LogDataBase> _lstLogData);

		bool ImportLogFiles(string[] _asLogFilesOrDirectory, string _sNameOfLogFiles,
			bool _fImportLogFileTypeEtsStandard, bool _fIgnoreErrors, string _sRegExPattern, ref string _sErrorInfo, ref string _sErrorDetails);
		bool ImportLogFilesExistsInDirectory(string _sLogFilesDirectory, out EnumLogFilesGroup _eLogFilesGroup);
		EnumLogFilesGroup GetLogFilesGroupFromFile(string _sLogFilePath);
		bool ImportLogFilesExists(string[] _asLogFilesOrDirectory, out EnumLogFilesGroup _eLogFilesGroup);

		int LogFilesCount();
	}
}
