/*
 * A WPF tab control that imports ETS log files through a reports manager, splits their entries
 * into one text block per day, lists the days and shows the selected day's text. It also exports
 * the imported reports to a CSV file. Init must run first: it supplies the logger and creates the
 * manager, and until then reloading does nothing. The reload button starts the manager's import,
 * and the manager's events swap the day list for a progress view. When the import completes, a
 * BackgroundWorker fills the per-day dictionary, and its completion handler refills the list,
 * selects the newest day and shows that day's text. A nesting counter keeps the text-changed
 * handler from toggling the save button while the controls are being set up.
 */
using DataFramework;
using Dratalix.CS.KnxEtsAppLibrary;
using Dratalix.CS.KnxEtsAppLibrary.MessageBoxes;
using Dratalix.CS.ServiceApp.Controls;
using Dratalix.CS.ServiceApp.Properties;
using Dratalix.CS.ServiceApp.Reports;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MessageBoxImage = Dratalix.CS.KnxEtsAppLibrary.MessageBoxes.MessageBoxImage;
using MessageBoxButton = Dratalix.CS.KnxEtsAppLibrary.MessageBoxes.MessageBoxButton;

namespace Dratalix.CS.ServiceApp.Controls
{
	/// <summary>
	/// Interaction logic for TabItemReportsView.xaml
	/// </summary>
	public partial class TabItemReportsView : UserControl, IHasBackgroundWorker, IDisposable
	{

		#region <<<<<<<<<< File Extensions and Filters >>>>>>>>>>
		/// <summary>
		/// The extension constants come from ReportsManager, so the dialog filter and the default
		/// extension follow the manager's file extension.
		/// </summary>
		public static	string	sFILE_EXT_CSV_FILE					= ReportsManager.sFILE_EXT_CSV;
		public static	string	sFILE_EXT_CSV_FILE_WITH_SEP			= ReportsManager.sFILE_EXT_CSV_SEP;
		/// <summary>
		/// Uses the SaveFileDialog filter syntax "description (*ext)|*ext", built from the
		/// separator-prefixed extension.
		/// </summary>
		public static	string	sFILTER_FILES_CSV					= Properties.Resources.sFilterFilesCsv		+ " (*" + sFILE_EXT_CSV_FILE_WITH_SEP	+ ")|*" + sFILE_EXT_CSV_FILE_WITH_SEP;
		public static	string	sFILTER_FILES_ALL					= Properties.Resources.sFilterFilesAll		+ " (*.*)|*.*";
		#endregion
			
		#region <<<<<<<<<< Reports Section ... >>>>>>>>>>
		/// <summary>
		/// Created in DoWork with Result false and an empty ErrorInfo, and stored as the worker's
		/// result object.
		/// </summary>
		public	class	InitViewResult
		{
			private bool						m_fResult;
			private string						m_strErrorInfo;

			public	bool	Result
			{
				get { return m_fResult;				}
				set { m_fResult = value;			}
			}

			public	string	ErrorInfo
			{
				get { return m_strErrorInfo;		}
				set { m_strErrorInfo = value;		}
			}
			
			public InitViewResult()
			{
				m_fResult							= false;
				m_strErrorInfo						= string.Empty;
			}
		}
		#endregion

		#region <<<<<<<<<< Format Strings >>>>>>>>>>
		/// <summary>
		/// These names are given to DependencyProperty.Register and match the CLR wrapper
		/// properties below.
		/// </summary>
		private	const	string		sPROPERTY_NAME_REPORTS_CONTENT_TEXT		= "ReportsContentText";
		private	const	string		sPROPERTY_NAME_INITIAL_FOLDER_FILE_EXPORT	= "InitialFolderFileExport";

		private	const	string		sLOG_ERROR_FOLDER_OF_REPORTS_INVALID	= "Folder containing reports is invalid! [{0}]";
		
		/// <summary>
		/// Sets the day label in the list, year_month_day, which sFORMAT_TIME_SPAN_ENTRY then
		/// follows with " LOG".
		/// </summary>
		private	const	string		sFORMAT_TIME_SPAN_DATE_TIME				= "yyyy_MM_dd";
		private	const	string		sFORMAT_TIME_SPAN_ENTRY					= "{0} LOG";
		/// <summary>
		/// Sets the timestamp for each content row, down to milliseconds after a comma;
		/// CreateContentRow formats it with the invariant culture.
		/// </summary>
		private	const	string		sFORMAT_CONTENT_DATE_TIME				= "yyyy/MM/dd - HH:mm:ss,fff";
		private	const	string		sFORMAT_CONTENT_ROW						= "{0} - {1}";
		private	const	string		sSPACE									= " ";
		private	const	string		sUNDERSCORE								= "_";
		/// <summary>
		/// Appends the date, with no separators, to the suggested export file name.
		/// </summary>
		private	const	string		sFORMAT_FILE_DATE						= "yyyyMMdd";
		#endregion
	
		#region <<<<<<<<<< Member Variables >>>>>>>>>>
		private	bool					m_fDisposed;
		private	ILogger					m_log;
		/// <summary>
		/// Counts nested BeginUpdate calls; while it is above zero, OnTbReportsContent_TextChanged
		/// ignores changes.
		/// </summary>
		private	int						m_nUpdating;

		private IReportsManager 		m_reportsManager; 
		private BackgroundWorker		m_bwUpdateReportsContent;

		/// <summary>
		/// Holds the border last shown through ShowView; HideActiveView clears it.
		/// </summary>
		private	Border					m_bdActiveView;


		/// <summary>
		/// Read once in the constructor from CSEtsInfo and then passed unchanged to every import.
		/// </summary>
		private string					m_sFolderOfReports;
		private string					m_sNameOfLogFiles;

//		timestamp, log	
		private	Dictionary<DateTime, StringBuilder>		m_dicReportsContent;

		/// <summary>
		/// These delegates let each UI helper re-invoke itself through the control's Dispatcher
		/// when called off the UI thread.
		/// </summary>
		private	delegate	void		DelegateClearListBoxItems(ListBox _listBox);
		private	delegate	void		DelegateClearTextBox(TextBox _textBox);
		private	delegate	void		DelegateAppendText(TextBox _textBox, string _sText);
		private	delegate	void		DelegateSetText(TextBox _textBox, string _sText);
		private	delegate	void		DelegateSetProgressInfoAndState(string _sProgressInfo, int _nProgressPercentage);
		#endregion

		#region <<<<<<<<<< Routed Events - Declarations >>>>>>>>>>
		/// <summary>
		/// Raised only through FireEventBtnSaveAsCsvFileClick.
		/// </summary>
		public event System.EventHandler<System.Windows.RoutedEventArgs> BtnSaveAsCsvFileClick;
		#endregion

		#region <<<<<<<<<< Public Accessors ... >>>>>>>>>>
		#region <<<<<<<<<< Dependency Properties - ReportsContentText ... >>>>>>>>>>
		/// <summary>
		/// Defaults to an empty string; the change callback writes the new value back through the
		/// CLR setter.
		/// </summary>
		public	static	readonly	DependencyProperty	PropertyReportsContentText	= DependencyProperty.Register(sPROPERTY_NAME_REPORTS_CONTENT_TEXT,	typeof(System.String),	typeof(TabItemReportsView),	new UIPropertyMetadata(string.Empty, OnProperty_ReportsContentTextChanged));
		
		/// <summary>
		/// WPF raises no change callback when the value set equals the current value, so writing
		/// the value back does not recurse.
		/// </summary>
		private static void		OnProperty_ReportsContentTextChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)	{	(obj as TabItemReportsView).ReportsContentText		= (string)e.NewValue;	}

		public  string  ReportsContentText
		{
			get { return (string)GetValue(PropertyReportsContentText);	}
			set { SetValue(PropertyReportsContentText, value);			}
		}
		#endregion
		#region <<<<<<<<<< Dependency Properties - InitialFolderFileExport ... >>>>>>>>>>
		public	static	readonly	DependencyProperty	PropertyInitialFolderFileExport		= DependencyProperty.Register(sPROPERTY_NAME_INITIAL_FOLDER_FILE_EXPORT,	typeof(System.String),	typeof(TabItemReportsView),	new UIPropertyMetadata(string.Empty, OnProperty_InitialFolderFileExportChanged));
		
		private static void		OnProperty_InitialFolderFileExportChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)	{	(obj as TabItemReportsView).InitialFolderFileExport		= (string)e.NewValue;	}

		public  string  InitialFolderFileExport
		{
			get { return (string)GetValue(PropertyInitialFolderFileExport);	}
			set { SetValue(PropertyInitialFolderFileExport, value);			}
		}
		#endregion
		#endregion

		#region <<<<<<<<<< Constructor / Destructore >>>>>>>>>>
		/// <summary>
		/// InitializeComponent must run first, because the init methods below use the named
		/// controls. The worker exists before any control handler can start it. The reports manager
		/// is created later, in Init.
		/// </summary>
		public TabItemReportsView()
		{
			InitializeComponent();
			m_fDisposed						= false;
			m_nUpdating						= 0;
			m_bdActiveView					= null;

			m_sFolderOfReports				= CSEtsInfo.GetFolderOfEtsLog();
			m_sNameOfLogFiles				= CSEtsInfo.GetFileNameWithoutExtensionOfEtsLog();


			m_dicReportsContent				= new Dictionary<DateTime, StringBuilder>();

			InitializeBwUpdateReportsContent();

			InitControls();
		}
		
		/// <summary>
		/// Must be called before ImportAndUpdateReportsItemsView or DoCancelWorker: both use
		/// m_reportsManager, and DoCancelWorker also uses m_log.
		/// </summary>
		public	void	Init(ILogger _log, string _sInitialFolderFileExport)
		{
			m_log					= _log;

			InitialFolderFileExport	= _sInitialFolderFileExport;

			InitReportsManager(m_log);
		}
		
		public	void	Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion
		
		#region <<<<<<<<<< Dispose Members ... >>>>>>>>>>
		/// <summary>
		/// The m_fDisposed flag makes repeat calls do nothing. Only the manager and the worker are
		/// released, and only when called with true.
		/// </summary>
		protected virtual	void	Dispose(bool _fDisposing)
		{
			if (m_fDisposed == true)	{ return; }
		
			if (_fDisposing == true)
			{
				if (m_reportsManager != null)
				{
					m_reportsManager.Dispose();
					m_reportsManager					= null;
				}

				DisposeWorker();
			}
			m_fDisposed	= true;
		}

		private	void	DisposeWorker()
		{
			if (m_bwUpdateReportsContent != null)
			{
				m_bwUpdateReportsContent.Dispose();
				m_bwUpdateReportsContent		= null;
			}
		}
		#endregion
		
		#region <<<<<<<<<< Update Members ... >>>>>>>>>>

		private	void	BeginUpdate()
		{
			m_nUpdating++;
		}

		private	void	EndUpdate()
		{
			if (m_nUpdating > 0)	{	m_nUpdating--;	}
		}

		private	bool	IsUpdating()
		{
			return (m_nUpdating > 0);
		}
		#endregion

		#region <<<<<<<<<< InitControls >>>>>>>>>>
		/// <summary>
		/// Runs once from the constructor; it subscribes the handlers, so running it again would
		/// attach them twice.
		/// </summary>
		private	void	InitControls()
		{
			InitViews();
		}
		
		private	void	InitViews()
		{
			InitReportsTimeSpanView();
			InitReportsProgressView();
			InitReportsItemsView();
		}

		/// <summary>
		/// The text is cleared before TextChanged is subscribed, and the Save button starts
		/// disabled. It is enabled later by OnTbReportsContent_TextChanged when text appears.
		/// </summary>
		private	void	InitReportsItemsView()
		{
			BeginUpdate();

			// Setting ContextMenu to null removes the text box's default context menu.
			tbReportsContent.ContextMenu								= null;
			ClearTextBox(tbReportsContent);
			tbReportsContent.TextChanged								+= OnTbReportsContent_TextChanged;

			EnableBtnReloadReports(true);
			btnReloadReports.Visibility									= Visibility.Visible;
			btnReloadReports.Click										+= OnBtnReloadReports_Click;

			EnableBtnSaveAsCsvFile(false);
			btnSaveAsCsvFile.Click										+= OnBtnSaveAsCsvFile_Click;

			EndUpdate();
		}

		public	void	EnableBtnReloadReports(bool _fEnabled)
		{
			btnReloadReports.IsEnabled									= _fEnabled;
		}

		public	void	EnableBtnSaveAsCsvFile(bool _fEnabled)
		{
			btnSaveAsCsvFile.IsEnabled									= _fEnabled;
		}

		private	void	InitReportsProgressView()
		{
			ucReportsProgressView.Init();

			ucReportsProgressView.BtnCancelClick						+= OnBtnReportsProgressCancel_Click;

			HideReportsProgressView();
		}

		private	void	InitReportsTimeSpanView()
		{
			BeginUpdate();

			libxReportsTimeSpan.SelectionChanged						+= OnLibxReportsTimeSpan_SelectionChanged;
			// Items are KeyValuePair<DateTime, string>: Key is the day's first timestamp and Value
			// is the label shown.
			libxReportsTimeSpan.SelectedValuePath						= "Key";
			libxReportsTimeSpan.DisplayMemberPath						= "Value";
			ClearListBoxItems(libxReportsTimeSpan);

			ShowReportsTimeSpanView();

			EndUpdate();
		}
		#endregion

		#region <<<<<<<<<< BackgroundWorker >>>>>>>>>>

		/// <summary>
		/// ProgressChanged has an empty handler, so import progress reaches the progress view only
		/// through the manager's own event.
		/// </summary>
		public	void	InitializeBwUpdateReportsContent()
		{
			m_bwUpdateReportsContent					= new BackgroundWorker();

			m_bwUpdateReportsContent.ProgressChanged	+= OnBwUpdateReportsContent_ProgressChanged;
			m_bwUpdateReportsContent.RunWorkerCompleted	+= OnBwUpdateReportsContent_RunWorkerCompleted;
			m_bwUpdateReportsContent.DoWork				+= OnBwUpdateReportsContent_DoWork;

			m_bwUpdateReportsContent.WorkerReportsProgress		= true;
			m_bwUpdateReportsContent.WorkerSupportsCancellation	= true;
		}

		/// <summary>
		/// CancelAsync only sets CancellationPending; CreateReportRows polls that flag and stops at
		/// the next entry.
		/// </summary>
		private	void	CancelUpdate()
		{
			m_bwUpdateReportsContent.CancelAsync();
		}
		
		private	bool	IsUpdateInProgress()
		{
			return m_bwUpdateReportsContent.IsBusy;
		}

		/// <summary>
		/// Stops both stages: the row-building worker and the manager's import.
		/// </summary>
		public		void	DoCancelWorker()
		{
			m_log.Debug("Function '{0}.{1}(...)' called", this.GetType().Name, new StackFrame().GetMethod().Name);

			CancelUpdate();
			m_reportsManager.CancelImport();
		}

		public		void	DoCancelWorkerIfIsBusy()
		{
			if (IsWorkerBusy)
			{
				DoCancelWorker();
				return;
			}
		}

		private		void	OnBtnReportsProgressCancel_Click(object sender, RoutedEventArgs e)
		{
			CancelUpdate();
			m_reportsManager.CancelImport();
		}

		private		void	ShowMouseCursorWait()
		{
			// Runs through Dispatcher.Invoke so that the cursor can be set from any thread.
			Application.Current.Dispatcher.Invoke(new Action(() => { Mouse.OverrideCursor = Cursors.Wait; }));
		}

		private		void	ResetMouseCursor()
		{
			Application.Current.Dispatcher.Invoke(new Action(() => { Mouse.OverrideCursor = null; }));
		}


		/// <summary>
		/// Does nothing without a manager. The worker must not be busy when this runs, because
		/// BackgroundWorker.RunWorkerAsync throws InvalidOperationException if it is.
		/// </summary>
		private		void	UpdateReportsContent()
		{
			if (m_reportsManager == null)	{	return;	}

			ShowMouseCursorWait();

			m_bwUpdateReportsContent.RunWorkerAsync();
		}

		/// <summary>
		/// Runs on a thread-pool thread. CreateReportRows writes m_dicReportsContent here, and the
		/// UI reads it only afterwards in RunWorkerCompleted.
		/// </summary>
		private		void	OnBwUpdateReportsContent_DoWork(object sender, DoWorkEventArgs e)
		{
			m_log.Debug("Function '{0}.{1}(...)' Start", this.GetType().Name, new StackFrame().GetMethod().Name);

			InitViewResult						initViewResult	= new InitViewResult();
			e.Result											= initViewResult;

			CreateReportRows();

			m_log.Debug("Function '{0}.{1}(...)' End", this.GetType().Name, new StackFrame().GetMethod().Name);
		}



		/// <summary>
		/// Returns the first key the dictionary enumerator yields, or null when the dictionary is
		/// empty.
		/// </summary>
		private	DateTime?	GetFirstTimeSpanFromDictionary()
		{
			if (m_dicReportsContent.Keys.Count <= 0)	{	return null;	}

			Dictionary<DateTime, StringBuilder>.KeyCollection.Enumerator		en			= m_dicReportsContent.Keys.GetEnumerator();
			en.MoveNext();
			return en.Current;
		}

		/// <summary>
		/// Walks every key and keeps the last one the enumerator yields; returns null when empty.
		/// </summary>
		private	DateTime?	GetLastTimeSpanFromDictionary()
		{
			if (m_dicReportsContent.Keys.Count <= 0)	{	return null;	}

			DateTime?																lastTimeSpan	= null;
			Dictionary<DateTime, StringBuilder>.KeyCollection.Enumerator			en				= m_dicReportsContent.Keys.GetEnumerator();
			while (en.MoveNext())
			{
				lastTimeSpan	= en.Current;
			}

			return lastTimeSpan;
		}

		private		void	OnBwUpdateReportsContent_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
		}
		
		/// <summary>
		/// Runs after DoWork ends, whether it finished or was cancelled. Filling the list also
		/// selects the last day, which raises SelectionChanged. The text is then set for that same
		/// key here, and the wait cursor is reset in every case.
		/// </summary>
		private		void	OnBwUpdateReportsContent_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			DateTime?		dtTimeSpan				= UpdateListBoxReportsTimeSpan();
			if (dtTimeSpan != null)
			{
				UpdateTextBoxReportsContent(dtTimeSpan);
			}

			ResetMouseCursor();
		}
		
		/// <summary>
		/// Rebuilds the per-day dictionary from every log entry the manager holds. A new key is
		/// started whenever an entry's calendar date differs from the previous entry's. The key is
		/// that entry's full timestamp, not midnight, so a date that reappears after another date
		/// gets a key of its own. Progress is integer percent. For example, with 400 entries each
		/// adds 0.25, so progress is reported at entries 4, 8 and so on, which is at most 100
		/// reports.
		/// </summary>
		private		void		CreateReportRows()
		{
			m_bwUpdateReportsContent.ReportProgress(0);



			int									nItemCounter				= 0;
			int									nNumberOfItems				= m_reportsManager.LogFilesEtsStandard.GetNumberOfLogData();
			double								dPercentOfItems				= 100.0 / nNumberOfItems;
			int									nCntProgress				= 0;
			int									nCntLastProgress			= 0;

			m_dicReportsContent.Clear();

			// Starts the current date at tick zero, so the first entry opens a group unless its
			// date is that same first day.
			DateTime							dtCurrentDateTime			= new DateTime(0);
			StringBuilder						sbCurrentReportsContent		= new StringBuilder();

			foreach (KeyValuePair<uint, LogFileBase> itemReports in m_reportsManager.LogFilesEtsStandard.LogFiles)
			{
				// Checking cancellation before each file and each entry means a cancelled run
				// leaves only the days reached so far in the dictionary.
				if (m_bwUpdateReportsContent.CancellationPending == true)
				{
					break;
				}

				// The casts expect the manager to supply LogFileEtsStandard files and
				// LogDataEtsStandard entries; any other type throws InvalidCastException.
				LogFileEtsStandard					logFileEtsStandard	= (LogFileEtsStandard)itemReports.Value;
				string								sProgressInfo		= Properties.Resources.sProgressInfoCreateDataRows;

				foreach (KeyValuePair<uint, LogDataBase> itemLogData in logFileEtsStandard.LogData)
				{
					if (m_bwUpdateReportsContent.CancellationPending == true)
					{
						break;
					}

					LogDataEtsStandard				logData				= (LogDataEtsStandard)itemLogData.Value;
					DateTime						dt					= logData.Date;

					if (dt.Date != dtCurrentDateTime.Date)
					{
						if (m_dicReportsContent.ContainsKey(dt) == false)
						{
							sbCurrentReportsContent	= new StringBuilder();
							m_dicReportsContent.Add(dt, sbCurrentReportsContent);
						}
						dtCurrentDateTime			= dt;
					}

					nItemCounter++;
					string							sReportsContentRow		= CreateContentRow(logData);
					sbCurrentReportsContent.AppendLine(sReportsContentRow);

					nCntProgress	= (int)((double)nItemCounter * dPercentOfItems);
					if (nCntProgress > nCntLastProgress)
					{
						m_bwUpdateReportsContent.ReportProgress(nCntProgress, sProgressInfo);
						nCntLastProgress	= nCntProgress;
					}
				}
			}
		}

		/// <summary>
		/// Builds "timestamp - message" with the leading "ReportEntry: " removed from the message.
		/// </summary>
		private		string	CreateContentRow(LogDataEtsStandard _logData)
		{
			string				sDate				= _logData.Date.ToString(sFORMAT_CONTENT_DATE_TIME, CultureInfo.InvariantCulture);
			string				sMessage			= GetTextWithoutPrefix(_logData.Message, "ReportEntry: ");
			
			return string.Format(sFORMAT_CONTENT_ROW, sDate, sMessage);
		}


		/// <summary>
		/// Removes the prefix only at the very start. "ReportEntry: Door open" becomes "Door open",
		/// while text with the prefix elsewhere is returned unchanged. Null or empty text or prefix
		/// is returned as is.
		/// </summary>
		private		string	GetTextWithoutPrefix(string _sText, string _sPrefix)
		{
			if (string.IsNullOrEmpty(_sText))			{	return _sText;	}
			if (string.IsNullOrEmpty(_sPrefix))			{	return _sText;	}

			string	sTextWithoutPrefix			= _sText;
			if (_sText.StartsWith(_sPrefix) == true)
			{
				sTextWithoutPrefix				= _sText.Remove(0, _sPrefix.Length);
			}
			return sTextWithoutPrefix;
		}

		/// <summary>
		/// Adds one entry per key in enumeration order, selects the last one and returns its key.
		/// With no keys, the list stays empty and null is returned.
		/// </summary>
		private		DateTime?	UpdateListBoxReportsTimeSpan()
		{
			ClearListBoxItems(libxReportsTimeSpan);

			DateTime?									dtnLastTimeSpan			= null;
			foreach (DateTime dtKey in m_dicReportsContent.Keys)
			{
				string									sTimeSpan				= string.Format(sFORMAT_TIME_SPAN_ENTRY, dtKey.ToString(sFORMAT_TIME_SPAN_DATE_TIME));
				KeyValuePair<DateTime, string>			kv						= new KeyValuePair<DateTime, string>(dtKey, sTimeSpan);
			
				libxReportsTimeSpan.Items.Add(kv);
				dtnLastTimeSpan										= dtKey;
			}

			if (libxReportsTimeSpan.Items.Count > 0)
			{
				int										nSelectedIndex			= libxReportsTimeSpan.Items.Count - 1;
				libxReportsTimeSpan.SelectedIndex									= nSelectedIndex;
			}
			return dtnLastTimeSpan;
		}

		private		void	UpdateTextBoxReportsContent(DateTime? _dtnReports)
		{
			// Clearing first means a null date or a missing key leaves the box empty.
			ClearTextBox(tbReportsContent);

			if (_dtnReports == null)	{	return;	}
			StringBuilder							sbReports;
			if (m_dicReportsContent.TryGetValue((DateTime)_dtnReports, out sbReports) == true)
			{
				SetText(tbReportsContent, sbReports.ToString());
			}
		}

		/// <summary>
		/// The empty-list check returns before any dispatch. Off the UI thread, Dispatcher.Invoke
		/// runs this same method synchronously on the UI thread, where CheckAccess then passes.
		/// </summary>
		private	void	ClearListBoxItems(System.Windows.Controls.ListBox _listBox)
		{
			if (_listBox == null)	{	return;	}
			if (_listBox.Items == null)	{	return;	}
			if (_listBox.Items.Count == 0)	{	return;	}

			if (_listBox.Dispatcher.CheckAccess() == false)
			{
				object[]					args		= new object[] { _listBox };
				DelegateClearListBoxItems	dlg			= new DelegateClearListBoxItems(ClearListBoxItems);
				_listBox.Dispatcher.Invoke(dlg, args);
			}
			else
			{
				_listBox.Items.Clear();
			}
		}

		/// <summary>
		/// Follows the same marshalling pattern as ClearListBoxItems; an already empty box returns
		/// early.
		/// </summary>
		private	void	ClearTextBox(System.Windows.Controls.TextBox _textBox)
		{
			if (_textBox == null)	{	return;	}
			if (_textBox.Text == null)	{	return;	}
			if (_textBox.Text.Length == 0)	{	return;	}
				
			if (_textBox.Dispatcher.CheckAccess() == false)
			{
				object[]					args		= new object[] { _textBox };
				DelegateClearTextBox		dlg			= new DelegateClearTextBox(ClearTextBox);
				_textBox.Dispatcher.Invoke(dlg, args);
			}
			else
			{
				_textBox.Clear();
			}
		}

		private	void	AppendText(TextBox _textBox, string _sText)
		{
			if (_textBox == null)	{	return;	}
				
			if (_textBox.Dispatcher.CheckAccess() == false)
			{
				object[]					args		= new object[]	{ _textBox, _sText };
				DelegateAppendText			dlg			= new DelegateAppendText(AppendText);
				_textBox.Dispatcher.Invoke(dlg, args);
			}
			else
			{
				_textBox.AppendText(_sText);
			}
		}

		/// <summary>
		/// Sets the text through the Dispatcher when needed; a null box is ignored.
		/// </summary>
		private	void	SetText(TextBox _textBox, string _sText)
		{
			if (_textBox == null)	{	return;	}
				
			if (_textBox.Dispatcher.CheckAccess() == false)
			{
				object[]					args		= new object[]	{ _textBox, _sText };
				DelegateSetText				dlg			= new DelegateSetText(SetText);
				_textBox.Dispatcher.Invoke(dlg, args);
			}
			else
			{
				_textBox.Text						= _sText;
			}
		}
		#endregion

		#region <<<<<<<<<< Reports Section ... >>>>>>>>>>
		/// <summary>
		/// Creates a new LogFilesManager and ReportsManager on each call and wires the three import
		/// events to the view.
		/// </summary>
		private		void	InitReportsManager(ILogger _log)
		{
			ILogFilesManager					logFilesManager		= new LogFilesManager();

			m_reportsManager					= new ReportsManager(_log, logFilesManager);

			m_reportsManager.ImportLogFilesStarted				+= OnReportManager_ImportLogFilesStarted;
			m_reportsManager.ImportLogFilesProgressChanged		+= OnReportManager_ImportLogFilesProgressChanged;
			m_reportsManager.ImportLogFilesCompleted			+= OnReportManager_ImportLogFilesCompleted;
		}

		private		void	OnReportManager_ImportLogFilesStarted(object sender, EventArgs e)
		{
			HideReportsTimeSpanView();
			ShowReportsProgressView();
			EnableBtnReloadReports(false);
		}

		/// <summary>
		/// Forwards the event's percentage; UserState is cast to string, so any other non-null type
		/// there throws.
		/// </summary>
		private		void	OnReportManager_ImportLogFilesProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			SetProgressInfoAndState((string)e.UserState, e.ProgressPercentage);
		}

		private		void	SetProgressInfoAndState(string _sProgressInfo, int _nProgressPercentage)
		{
			if (ucReportsProgressView.Dispatcher.CheckAccess() == false)
			{
				object[]						args		= new object[]	{ _sProgressInfo, _nProgressPercentage };
				DelegateSetProgressInfoAndState	dlg			= new DelegateSetProgressInfoAndState(SetProgressInfoAndState);
				ucReportsProgressView.Dispatcher.Invoke(dlg, args);
			}
			else
			{
				// The progress view is given a fixed maximum of 100, matching the event's
				// percentage.
				int								nCurrentValue			= _nProgressPercentage;
				int								nMaxValue				= 100;
				ucReportsProgressView.SetProgressState(nCurrentValue, nMaxValue);
			}
		}
		
		/// <summary>
		/// UpdateReportsContent only starts the worker and returns at once. The day list shown here
		/// is refilled later, in RunWorkerCompleted.
		/// </summary>
		private		void	OnReportManager_ImportLogFilesCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			HideReportsProgressView();
			UpdateReportsContent();
			ShowReportsTimeSpanView();
			EnableBtnReloadReports(true);
		}

		/// <summary>
		/// Returns early when there is no selected item, which includes the moment the list is
		/// cleared. The cast holds because only KeyValuePair&lt;DateTime, string&gt; items are
		/// added.
		/// </summary>
		private		void	OnLibxReportsTimeSpan_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			ListBox									listBoxArgs				= sender as ListBox;
			if (listBoxArgs == null)			{	return;	}
			if (listBoxArgs.SelectedItem == null)	{	return;	}

			KeyValuePair<DateTime, string>			kv						= (KeyValuePair<DateTime, string>)listBoxArgs.SelectedItem;
			
			UpdateTextBoxReportsContent(kv.Key);
		} 

		/// <summary>
		/// Keeps the Save button enabled exactly when the box has text, except while the update
		/// counter is above zero.
		/// </summary>
		private		void	OnTbReportsContent_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (IsUpdating())	{ return; }

			System.Windows.Controls.TextBox			tbReportsContent		= sender as TextBox;
			if (tbReportsContent == null)		{	return;	}
			EnableBtnSaveAsCsvFile(false);
			if (tbReportsContent.Text.Length > 0)
			{
				EnableBtnSaveAsCsvFile(true);
			}
		}

		private		void	OnBtnReloadReports_Click(object sender, RoutedEventArgs e)		{	ImportAndUpdateReportsItemsView();					}
		/// <summary>
		/// The empty path is ignored; ExportReportsAsCsvFile takes the path from the save dialog.
		/// </summary>
		private		void	OnBtnSaveAsCsvFile_Click(object sender, RoutedEventArgs e)		{	ExportReportsAsCsvFile(string.Empty);				}

		private		void	ExportReportsAsCsvFile(string _sCsvFilePath)
		{
			m_log.Debug("Function '{0}.{1}(...)' Start", this.GetType().Name, new StackFrame().GetMethod().Name);

			SaveFileDialog							dlgSaveFile				= new SaveFileDialog();
			// Fills the resource format's placeholder with an underscore and today's date as
			// yyyyMMdd.
			dlgSaveFile.FileName											= string.Format(Properties.Resources.sFormatFileNameInitialReports, sUNDERSCORE + DateTime.Now.Date.ToString(sFORMAT_FILE_DATE));
			dlgSaveFile.InitialDirectory									= InitialFolderFileExport;
			dlgSaveFile.DefaultExt											= sFILE_EXT_CSV_FILE_WITH_SEP;
			dlgSaveFile.Filter												= sFILTER_FILES_ALL + "|" + sFILTER_FILES_CSV;
			// FilterIndex is 1-based, so 2 preselects the CSV entry, which is second in the filter
			// string.
			dlgSaveFile.FilterIndex											= 2;

			bool?									bResult					= dlgSaveFile.ShowDialog();

			// A cancelled dialog returns false, so nothing is exported.
			if (bResult == true)
			{
				string								sFileNameFullPath		= dlgSaveFile.FileName;
				ExportToCsvFile(sFileNameFullPath);
			}
			m_log.Debug("Function '{0}.{1}(...)' End", this.GetType().Name, new StackFrame().GetMethod().Name);
		}

		/// <summary>
		/// Returns on an empty path. Otherwise it shows a success or failure message, depending on
		/// the manager's return value, with the product name taken from this assembly's file
		/// version info.
		/// </summary>
		private		void	ExportToCsvFile(string _sCsvFilePath)
		{
			if (string.Empty == _sCsvFilePath)	{	return;	}

			string											strCaption;
			string											strMessage;
			MessageBoxImage									image;

			if (m_reportsManager.ExportToCsvFile(_sCsvFilePath) == true)
			{
				strCaption									= Properties.Resources.sCaptionInfo;
				image										= MessageBoxImage.Information;
				strMessage									= string.Format(Properties.Resources.sFormatExportReportsSuccess,	Environment.NewLine + Environment.NewLine, _sCsvFilePath);
			}
			else
			{
				strCaption									= Properties.Resources.sCaptionError;
				image										= MessageBoxImage.Error;
				strMessage									= string.Format(Properties.Resources.sFormatExportReportsFailed,	Environment.NewLine + Environment.NewLine, _sCsvFilePath);
			}

			EtsMessageBox.Show(strMessage, strCaption, System.Diagnostics.FileVersionInfo.GetVersionInfo(this.GetType().Assembly.Location).ProductName, MessageBoxButton.OK, image);
		}

        private		void	FireEventBtnSaveAsCsvFileClick(RoutedEventArgs _eventArgs)
		{
			BtnSaveAsCsvFileClick?.Invoke(this, _eventArgs);
		}

		/// <summary>
		/// Empty folder or file names are only logged; the import is still requested with them.
		/// Clearing the text here raises TextChanged with the counter at zero, which disables the
		/// Save button until new text arrives.
		/// </summary>
		public		void	ImportAndUpdateReportsItemsView ()
		{
			if (m_reportsManager == null)	{	return;	}

			if (string.IsNullOrEmpty(m_sFolderOfReports))
			{
                m_log.Error(sLOG_ERROR_FOLDER_OF_REPORTS_INVALID, "FolderOfReports is null or empty");
			}

			if (string.IsNullOrEmpty(m_sNameOfLogFiles))
			{
                m_log.Error("Logfilename is null or empty");
			}

			tbReportsContent.Text				= string.Empty;
			m_reportsManager.ImportLogFiles(m_sFolderOfReports, m_sNameOfLogFiles);
		}
		#endregion

		#region <<<<<<<<<< Manage Views Section ... >>>>>>>>>>
		private	void	HideViews()
		{
			HideReportsTimeSpanView();
			HideReportsProgressView();
		}

		/// <summary>
		/// Hides both views before showing the given one, so at most one of them is visible, and
		/// records it as the active view.
		/// </summary>
		private	void	ShowView(Border _bdrView)
		{
			HideViews();

			_bdrView.Visibility	= Visibility.Visible;
			m_bdActiveView		= _bdrView;
		}

		/// <summary>
		/// Leaves m_bdActiveView unchanged; only HideActiveView clears it.
		/// </summary>
		private	void	HideReportsProgressView()
		{
			ucReportsProgressView.Hide();
		}

		private	void	ShowReportsProgressView()
		{
			ShowView(ucReportsProgressView.GetView());
		}
		
		private	void	HideReportsTimeSpanView()
		{
			bdrReportsTimeSpanView.Visibility					= System.Windows.Visibility.Hidden;
		}

		private	void	ShowReportsTimeSpanView()
		{
			ShowView(bdrReportsTimeSpanView);
		}
		
		private	Border	GetActiveView()
		{
			return m_bdActiveView;
		}

		private	bool	HasActiveView()
		{
			return (m_bdActiveView != null);
		}

		/// <summary>
		/// Hides the recorded view and forgets it, so a second call does nothing.
		/// </summary>
		private	void	HideActiveView()
		{
			Border									bdView					= GetActiveView();
			if (bdView != null)
			{
				bdView.Visibility					= Visibility.Hidden;
				m_bdActiveView						= null;
			}
		}
		#endregion
		
		#region <<<<<<<<<< IHasBackgroundWorker Implementation ... >>>>>>>>>>
		/// <summary>
		/// True while either the row-building worker or the manager's import is running. With no
		/// manager, only the worker counts.
		/// </summary>
		public	bool	IsWorkerBusy
		{
			get { return (IsUpdateInProgress() || ((m_reportsManager != null) && (m_reportsManager.IsImportInProgress()))); }
		}
		#endregion
	}
}
