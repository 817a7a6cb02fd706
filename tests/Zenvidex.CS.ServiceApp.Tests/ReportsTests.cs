using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using DataFramework;
using Dratalix.CS.ServiceApp;
using Dratalix.CS.ServiceApp.Reports;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;
using log4net.Repository;
using Xunit;

namespace Zenvidex.CS.ServiceApp.Tests
{
    /// <summary>
    /// Jobs 19 and 20: the add-in's report entries, written through CSLoggerEts into the host's log (log4net configured
    /// as the host does), imported by ReportsManager as TabItemReportsView calls it, shown by day and exported as CSV.
    /// log4net's repository is process-wide, so these tests run alone and reset it afterwards.
    /// </summary>
    [CollectionDefinition(nameof(ReportsTests), DisableParallelization = true)]
    [Collection(nameof(ReportsTests))]
    public class ReportsTests : IDisposable
    {
        private const string sPLUGIN = "Zenvidex.CS.ServiceApp_M021B-A028A";
        private const string sLAYOUT = "%date{yyyy-MM-dd HH:mm:ss,fff} [%thread] %-5level %logger - %message%newline";
        private const string sNAME_OF_LOG_FILES = "ETS6";
        private const string sDEVICE = "1.1.5 Actuator 4-fold Living room";

        private readonly string m_sRoot = Path.Combine(Path.GetTempPath(), "zvx-reports-" + Guid.NewGuid().ToString("N"));
        private readonly string m_sLogFolder;
        private readonly ILoggerRepository m_repository;
        private readonly CSLoggerEts m_log;
        private readonly ReportsManager m_manager;

        public ReportsTests()
        {
            m_sLogFolder = Path.Combine(m_sRoot, "Log");
            Directory.CreateDirectory(m_sLogFolder);

            // The host's appender: ETS6.log in the tool's log folder, in the line format DataFramework reads.
            FileAppender u_appender = new FileAppender { File = Path.Combine(m_sLogFolder, sNAME_OF_LOG_FILES + ".log"), AppendToFile = true, Layout = new PatternLayout(sLAYOUT) };
            u_appender.ActivateOptions();
            m_repository = LogManager.GetRepository(typeof(CSLoggerEts).Assembly);
            BasicConfigurator.Configure(m_repository, u_appender);

            m_log = new CSLoggerEts(sPLUGIN);
            m_manager = new ReportsManager(m_log, new LogFilesManager());
        }

        public void Dispose()
        {
            m_manager.Dispose();
            m_repository.ResetConfiguration();
            Directory.Delete(m_sRoot, true);
        }

        /// <summary>
        /// An earlier session's entries in the host's rolled file, today's written by the add-in, plus a debug line and a
        /// host line the report filter must drop.
        /// </summary>
        private void WriteReports()
        {
            File.WriteAllLines(Path.Combine(m_sLogFolder, sNAME_OF_LOG_FILES + ".log.1"), new[]
            {
                "2024-03-05 14:07:09,123 [1] INFO  " + sPLUGIN + " - ReportEntry: App loaded",
                "2024-03-05 14:08:02,500 [15] INFO  " + sPLUGIN + " - ReportEntry: Check device finish - device " + sDEVICE + " - success",
            });
            m_log.Report(CSDLConst.sREPORT_ENTRY_APP_LOADED);
            m_log.Debug("Function '{0}.{1}(...)' Start", "CSCloudUpdateWorker", "OnDoWork");
            m_log.Report(CSDLConst.sREPORT_ENTRY_CHECK_DEVICE_STARTED, sDEVICE);
            LogManager.GetLogger(typeof(CSLoggerEts).Assembly, "Knx.Ets.SomeModule").Warn("ReportEntry: unrelated host line");
            m_log.Report(CSDLConst.sREPORT_ENTRY_APP_CLOSED);
        }

        /// <summary>
        /// ReportsManager.ImportLogFiles as TabItemReportsView calls it; waits for ImportLogFilesCompleted. Started off
        /// xunit's synchronization context, so the completion does not wait for this blocked thread.
        /// </summary>
        private RunWorkerCompletedEventArgs Import(string _sFolder)
        {
            RunWorkerCompletedEventArgs u_completed = null;
            using (ManualResetEventSlim u_done = new ManualResetEventSlim())
            {
                EventHandler<RunWorkerCompletedEventArgs> u_onCompleted = (s, e) => { u_completed = e; u_done.Set(); };
                m_manager.ImportLogFilesCompleted += u_onCompleted;
                Task.Run(() => m_manager.ImportLogFiles(_sFolder, sNAME_OF_LOG_FILES)).Wait();
                Assert.True(u_done.Wait(TimeSpan.FromSeconds(30)), "ImportLogFilesCompleted was not raised");
                m_manager.ImportLogFilesCompleted -= u_onCompleted;
            }
            Assert.Null(u_completed.Error);
            return u_completed;
        }

        private List<LogDataEtsStandard> Entries()
        {
            return m_manager.LogFilesEtsStandard.LogFiles.Values
                .SelectMany(f => f.LogData.Values).Cast<LogDataEtsStandard>().ToList();
        }

        [Fact]
        public void ReportEntriesOfTheAddInComeBackFromTheImportByDayAndGoIntoTheCsvExport()
        {
            WriteReports();

            Assert.True(((ImportLogFilesWorkerResult)Import(m_sLogFolder).Result).Result);

            // The view lists one item per day and, for each day, the messages without "ReportEntry: ".
            Dictionary<DateTime, string[]> dicDays = Entries().GroupBy(e => e.Date.Date)
                .ToDictionary(g => g.Key, g => g.Select(e => e.Message).ToArray());
            Assert.Equal(2, dicDays.Count);
            Assert.Equal(new[] { "ReportEntry: App loaded", "ReportEntry: Check device finish - device " + sDEVICE + " - success" },
                         dicDays[new DateTime(2024, 3, 5)]);
            Assert.Equal(new[] { "ReportEntry: App loaded", "ReportEntry: Check device start - device " + sDEVICE, "ReportEntry: App closed" },
                         dicDays[DateTime.Today]);

            string sCsv = Path.Combine(m_sRoot, "Reports.csv");
            Assert.True(m_manager.ExportToCsvFile(sCsv));

            string[] asCsv = File.ReadAllLines(sCsv);
            Assert.Equal("Date;ServiceReference;Level;Module;Message", asCsv[0]);
            Assert.Contains("2024-03-05 14:07:09,123;[1];Info;" + sPLUGIN + ";ReportEntry: App loaded", asCsv);
            string sToday = DateTime.Today.ToString("yyyy-MM-dd ");
            Assert.Equal(new[] { "App loaded", "Check device start - device " + sDEVICE, "App closed" }.Select(t => "Info;" + sPLUGIN + ";ReportEntry: " + t),
                         asCsv.Where(s => s.StartsWith(sToday)).Select(s => string.Join(";", s.Split(';').Skip(2))));
            Assert.Equal(6, asCsv.Length);
        }

        [Fact]
        public void ImportOfAnEmptyFolderIsOnlyLoggedAndAMalformedEntryFailsTheImport()
        {
            // Empty folder: nothing is started, the error goes into the log.
            string sEmpty = Directory.CreateDirectory(Path.Combine(m_sRoot, "Empty")).FullName;
            bool fStarted = false;
            m_manager.ImportLogFilesStarted += (s, e) => fStarted = true;
            m_manager.ImportLogFiles(sEmpty, sNAME_OF_LOG_FILES);
            Assert.False(fStarted);
            Assert.False(m_manager.IsImportInProgress());
            using (StreamReader u_reader = new StreamReader(new FileStream(Path.Combine(m_sLogFolder, sNAME_OF_LOG_FILES + ".log"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                Assert.Contains("ERROR " + sPLUGIN + " - Selected directory is empty [" + sEmpty + "]", u_reader.ReadToEnd());
            }

            // A line whose time stamp does not parse fails the file; the completion tells so and nothing is shown.
            string sBad = Directory.CreateDirectory(Path.Combine(m_sRoot, "Bad")).FullName;
            File.WriteAllLines(Path.Combine(sBad, sNAME_OF_LOG_FILES + ".log"), new[]
            {
                "2024-03-05 14:07:09,123 [1] INFO  " + sPLUGIN + " - ReportEntry: App loaded",
                "2024-13-05 14:07:10,456 [1] INFO  " + sPLUGIN + " - ReportEntry: App closed",
            });
            ImportLogFilesWorkerResult result = (ImportLogFilesWorkerResult)Import(sBad).Result;
            Assert.True(fStarted);
            Assert.False(result.Result);
            Assert.StartsWith("No log file imported!", result.ErrorInfo);
            Assert.Empty(Entries());
        }
    }
}
