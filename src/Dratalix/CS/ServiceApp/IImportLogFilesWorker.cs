/*
 * Runs log import through an ILogFilesManager in the background, with ImportLogFiles's options but
 * without its ref error outputs.
 */
using DataFramework;

namespace Dratalix.CS.ServiceApp
{
	public interface IImportLogFilesWorker : IBackgroundWorker
	{
		void DoImportLogFiles(ILogFilesManager _logFilesManager, string[] _asLogFilesOrDirectory, string _sNameOfLogFiles,
			bool _fImportLogFileTypeEtsStandard, bool _fIgnoreErrors, string _sRegExPattern);
	}
}
