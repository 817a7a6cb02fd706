/*
 * Tests the log import on a private temporary folder. A hand-written host log mixes the plugin's
 * report entries with a debug line, another module's report line, an entry cut after its service
 * reference with a continuation line, and a file that is not a log. Imported with the plugin's
 * pattern, only the two plugin report entries must remain, with their millisecond time stamps, and
 * the CSV export must write them under a five-column header. The second test checks that a missing
 * folder, or an entry that does not start with its time stamp, makes the import return false and
 * keep nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using DataFramework;
using Xunit;

namespace Zenvidex.CS.ServiceApp.Tests
{
    /// <summary>
    /// The host tool's log files imported and exported through DataFramework as the reports view calls it
    /// (ReportsManager.ImportLogFiles / ExportToCsvFile, ImportLogFilesWorker).
    /// </summary>
    public class LogFilesImportTests : IDisposable
    {
        private const string sPLUGIN = "Zenvidex.CS.ServiceApp_M021B-A028A";
        /// <summary>
        /// Joins the module name, LogDataBase's delimiter and the message prefix into one string,
        /// so a line must come from the plugin's logger and start with ReportEntry to be kept; the
        /// WARN line has the prefix but another module and is dropped.
        /// </summary>
        private static readonly string sPATTERN = sPLUGIN + LogDataBase.sDELIMETER + "ReportEntry: ";

        /// <summary>
        /// Each instance gets a new folder name, and xunit builds one instance per test, so the two
        /// tests never share files.
        /// </summary>
        private readonly string m_sFolder = Path.Combine(Path.GetTempPath(), "zvx-log-" + Guid.NewGuid().ToString("N"));

        public LogFilesImportTests()
        {
            Directory.CreateDirectory(m_sFolder);
        }

        public void Dispose()
        {
            Directory.Delete(m_sFolder, true);
        }

        private static List<LogDataBase> Entries(ILogFilesManager _manager)
        {
            return _manager.LogFilesEtsStandard.LogFiles.Values
                .SelectMany(f => ((LogFileEtsStandard)f).LogData.Values).ToList();
        }

        [Fact]
        public void ImportKeepsOnlyTheReportEntriesOfThePluginAndExportsThemAsCsv()
        {
            File.WriteAllLines(Path.Combine(m_sFolder, "ETS6.log"), new[]
            {
                "2026-03-05 14:07:09,123 [1] INFO  " + sPLUGIN + " - ReportEntry: App loaded",
                "2026-03-05 14:07:11,001 [12] DEBUG " + sPLUGIN + " - Function 'X.OnDoWork(...)' End",
                "2026-03-05 14:09:00,000 [7] WARN  Knx.Ets.SomeModule - ReportEntry: foreign line",
                "2026-03-05 14:09:01,000 [7]", // ends at the service reference
                "   continuation line of the previous entry",
                "2026-03-06 09:00:00,000 [3] INFO  " + sPLUGIN + " - ReportEntry: Download finish - device 1.1.5 - success",
            });
            // A valid, matching line in a file the import must pass over: it is absent from the
            // expected entries.
            File.WriteAllText(Path.Combine(m_sFolder, "other.txt"), "2026-03-05 14:07:09,123 [1] INFO  " + sPLUGIN + " - ReportEntry: not a log file");

            ILogFilesManager manager = new LogFilesManager();
            string sInfo = string.Empty, sDetails = string.Empty;
            Assert.True(manager.ImportLogFiles(new[] { m_sFolder }, "ETS6", true, false, sPATTERN, ref sInfo, ref sDetails), sInfo + sDetails);

            List<LogDataBase> entries = Entries(manager);
            Assert.Equal(new[] { "ReportEntry: App loaded", "ReportEntry: Download finish - device 1.1.5 - success" },
                         entries.Select(e => e.Message).ToArray());
            // The ",123" after the seconds becomes the milliseconds; the second entry's ",000"
            // gives none.
            Assert.Equal(new DateTime(2026, 3, 5, 14, 7, 9, 123), ((LogDataEtsStandard)entries[0]).Date);
            Assert.Equal(new DateTime(2026, 3, 6, 9, 0, 0), ((LogDataEtsStandard)entries[1]).Date);

            string sCsv = Path.Combine(m_sFolder, "report.csv");
            Assert.True(manager.ExportToCsvFile(sCsv, entries));
            // The level INFO comes out as Info, the service reference keeps its brackets, and the
            // date keeps its comma form.
            Assert.Equal(new[]
            {
                "Date;ServiceReference;Level;Module;Message",
                "2026-03-05 14:07:09,123;[1];Info;" + sPLUGIN + ";ReportEntry: App loaded",
                "2026-03-06 09:00:00,000;[3];Info;" + sPLUGIN + ";ReportEntry: Download finish - device 1.1.5 - success",
            }, File.ReadAllLines(sCsv));
        }

        [Fact]
        public void ImportFailsOnAMissingFolderAndOnAMalformedEntry()
        {
            ILogFilesManager manager = new LogFilesManager();
            string sInfo = string.Empty, sDetails = string.Empty;
            Assert.False(manager.ImportLogFiles(new[] { Path.Combine(m_sFolder, "missing") }, "ETS6", true, false, sPATTERN, ref sInfo, ref sDetails));
            // The failed import leaves no log file loaded.
            Assert.Equal(0, manager.LogFilesCount());

            // The time stamp is found, but the entry does not start with it: the file fails unless errors are ignored.
            File.WriteAllLines(Path.Combine(m_sFolder, "ETS6.log"), new[]
            {
                "x2026-03-05 14:07:09,123 [1] INFO  " + sPLUGIN + " - ReportEntry: App loaded",
            });
            Assert.False(manager.ImportLogFiles(new[] { m_sFolder }, "ETS6", true, false, sPATTERN, ref sInfo, ref sDetails));
            Assert.NotEqual(string.Empty, sInfo);
            Assert.Empty(Entries(manager));
        }
    }
}
