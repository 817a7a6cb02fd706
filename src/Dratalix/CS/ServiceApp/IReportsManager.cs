/*
 * Declares a disposable manager that imports log files in the background and exports the results
 * to a CSV file. Import progress is reported through started, progress-changed and completed
 * events, which use the standard BackgroundWorker event argument types. A running import can be
 * cancelled or polled with IsImportInProgress.
 */
using DranoTra.Ets.Sdk.Project;
using System;
using System.ComponentModel;

namespace Dratalix.CS.ServiceApp
{
	/// <summary>
	/// Interface IReportsManager
	/// </summary>
	public interface IReportsManager : IHasBackgroundWorker, IDisposable
	{
		#region Properties

		DataFramework.LogFilesEtsStandard LogFilesEtsStandard { get; }

		#endregion

		#region Events

		event EventHandler<EventArgs> ImportLogFilesStarted;
		event EventHandler<RunWorkerCompletedEventArgs> ImportLogFilesCompleted;
		event EventHandler<ProgressChangedEventArgs> ImportLogFilesProgressChanged;

		#endregion

		#region Functions

		void								CancelImport();
		bool								ExportToCsvFile( string _sCsvFilePath );
		void								ImportLogFiles( string _sLogFilesDirectory, string sNameOfLogFiles );
		bool								IsImportInProgress();

		#endregion
	}
}
