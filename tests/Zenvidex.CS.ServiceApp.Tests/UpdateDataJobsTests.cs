/*
 * Builds the add-in's managers over a TestProject and drives its update-data jobs. UpdateDataChain
 * creates the objects in dependency order: persister, data manager, stored container data, update
 * data manager, file manager, then the cloud manager, device manager and download, which share the
 * same update data manager. Run installs a SynchronizationContext that queues whatever a job
 * posts, and runs those callbacks on the test thread until the completion event fires, so jobs
 * finish synchronously and in order. CloudFolderServer serves a folder over HTTP on a free
 * loopback port and records each requested path. The tests use these pieces to import, fetch from
 * the cloud, delete, read release notes, prepare an update and run the scheduler timer.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Threading;

using Dratalix.CS.ServiceApp;
using Dratalix.CS.ServiceApp.Data;
using Dratalix.CS.ServiceApp.Data.Persister;
using Dratalix.CS.ServiceApp.Manufacturer;
using Dratalix.CS.ServiceApp.Timer;
using Xunit;

namespace Zenvidex.CS.ServiceApp.Tests
{
    /// <summary>
    /// The objects of the add-in, built as ServiceApp.Initialize/GetAddInUI and TabItemDeviceUpdateView.Init build
    /// them, over the stand-in project.
    /// </summary>
    internal class UpdateDataChain : IDisposable
    {
        public UpdateDataChain(TestProject _test)
        {
            Log = _test.Logger;
            Project = _test.ProjectAdapter;
            // Null documents make the ETS info take its configuration from the templates, as in
            // StartPathTests.
            EtsInfo = StartPathTests.CreateEtsInfo(_test, null, null);
            ProjectConfigParameters = new CSProjectConfigParameters(Log, null, StartPathTests.AssemblyDirectory);

            IDataPersister dataPersister = new CSAddinDataPersister(Log, Project, TestProject.sAPP_ID);
            DataManager = new CSAddinDataManager(Log, Project, TestProject.sAPP_ID, dataPersister);
            // Reads container data stored in the project earlier; when there is none, an empty
            // object is used. This is how a second chain over the same project sees an earlier
            // import.
            UpdateContainerData = CSUpdateDataManager.ReadUpdateContainerData(Log, DataManager) ?? new UpdateContainerData();
            // The file manager, cloud manager, device manager and download all get this one update
            // data manager, so an import made through one is visible to the others.
            UpdateDataManager = new CSUpdateDataManager(Log, EtsInfo, Project, DataManager, UpdateContainerData);
            UpdateFileManager = new CSUpdateFileManager(Log, EtsInfo, Project, UpdateDataManager);
            CloudUpdateManager = new CSCloudUpdateManager(Log, EtsInfo, ProjectConfigParameters, UpdateFileManager);
            DeviceManager = new CSDeviceManager(Log, Project, UpdateDataManager, null);
            // The device manager is given the supported manufacturers before any device load.
            DeviceManager.Init(new ManufacturerSettings().SupportedManufacturers);
            Download = new CSDownload(Log, EtsInfo, Project, ProjectConfigParameters, DeviceManager, UpdateDataManager);
        }

        public ILogger Log { get; }
        public DranoTra.Ets.Sdk.Project.IProject Project { get; }
        public IEtsInfo EtsInfo { get; }
        public IProjectConfigParameters ProjectConfigParameters { get; }
        public IDataManager DataManager { get; }
        public IUpdateContainerData UpdateContainerData { get; }
        public IUpdateDataManager UpdateDataManager { get; }
        public IUpdateFileManager UpdateFileManager { get; }
        public CSCloudUpdateManager CloudUpdateManager { get; }
        public IDeviceManager DeviceManager { get; }
        public CSDownload Download { get; }

        /// <summary> TDUV.DoImportFirmwareFileToEts, then the device reload of TDUV.ImportFirmwareFiles. </summary>
        public bool ImportAndReload(string _sContainerPath)
        {
            bool fImported = UpdateFileManager.GenerateAndPersistUpdateData(_sContainerPath);
            // Reloads the devices, matching them against the hardware types of every stored
            // container; the callback answers false in every case. The import result is returned
            // even if the reload finds nothing.
            DeviceManager.DoLoadDevicesFromEtsProjectSync(UpdateDataManager.GetDictionaryOfHardwareTypesForAllManufacturers(), (n, o) => false);
            return fImported;
        }

        /// <summary> TDUV.DoCloudUpdate, run until the manager's completion. </summary>
        public CSCloudUpdateWorkerResult RunCloudUpdate()
        {
            // The completion result of a cloud update is a CSCloudUpdateWorkerResult; Run has
            // already failed the test if the job reported an error.
            return (CSCloudUpdateWorkerResult)Run(h => CloudUpdateManager.CloudUpdateCompleteEvent += h,
                h => CloudUpdateManager.CloudUpdateCompleteEvent -= h, CloudUpdateManager.DoCloudUpdate).Result;
        }

        /// <summary>
        /// Starts a job as the view does and runs the worker's events in order on this thread, as the UI
        /// dispatcher would, until the job completes (bounded wait) without an error.
        /// </summary>
        public RunWorkerCompletedEventArgs Run(Action<EventHandler<RunWorkerCompletedEventArgs>> _subscribe, Action<EventHandler<RunWorkerCompletedEventArgs>> _unsubscribe, Action _start)
        {
            // Stays null until the completion handler fires; the loop below waits for that.
            RunWorkerCompletedEventArgs result = null;
            EventHandler<RunWorkerCompletedEventArgs> onComplete = (s, e) => result = e;
            // The previous context is kept so the finally block can put it back.
            SynchronizationContext previous = SynchronizationContext.Current;
            DispatcherContext dispatcher = new DispatcherContext();
            // The handler is subscribed before the job starts, so the completion cannot be missed.
            _subscribe(onComplete);
            // Installed before _start, so whatever the job posts through the current context lands
            // in Queue instead of on a thread pool.
            SynchronizationContext.SetSynchronizationContext(dispatcher);
            try
            {
                _start();
                // Runs the posted callbacks one at a time in posting order; the completion
                // callback sets result and ends the loop.
                while (result == null)
                {
                    Action u_callback;
                    // Waits up to 60 seconds for each callback; a job that posts nothing more
                    // fails here instead of hanging.
                    Assert.True(dispatcher.Queue.TryTake(out u_callback, TimeSpan.FromSeconds(60)), "the job did not complete");
                    u_callback();
                }
            }
            finally
            {
                // The context is restored and the handler removed even when a callback or the wait
                // fails.
                SynchronizationContext.SetSynchronizationContext(previous);
                _unsubscribe(onComplete);
            }
            // A job that completed with an error fails the test here.
            Assert.Null(result.Error);
            return result;
        }

        public RunWorkerCompletedEventArgs Run(IBackgroundWorker _worker, Action _start, List<object> _liProgress = null)
        {
            // Collects each progress UserState when a list is given; with a null list, progress is
            // ignored.
            EventHandler<ProgressChangedEventArgs> onProgress = (s, e) => _liProgress?.Add(e.UserState);
            _worker.ProgressChangedEvent += onProgress;
            try
            {
                return Run(h => _worker.CompleteEvent += h, h => _worker.CompleteEvent -= h, _start);
            }
            finally
            {
                _worker.ProgressChangedEvent -= onProgress;
            }
        }

        /// <summary>
        /// Queues what a worker posts, for Run to run in order.
        /// </summary>
        private sealed class DispatcherContext : SynchronizationContext
        {
            /// <summary>
            /// A BlockingCollection lets worker threads add while Run blocks in TryTake with a
            /// timeout.
            /// </summary>
            public readonly BlockingCollection<Action> Queue = new BlockingCollection<Action>();

            /// <summary>
            /// Only Post is overridden; Send keeps the base behaviour.
            /// </summary>
            public override void Post(SendOrPostCallback _callback, object _state) { Queue.Add(() => _callback(_state)); }
        }

        public ICSDevice Updatable(TestProject _test)
        {
            // Looks the device up by the project device's Id; devices must have been loaded first,
            // through ImportAndReload or DoLoadDevicesFromEtsProjectSync.
            return DeviceManager.GetDeviceFromCache(_test.Updatable.Id);
        }

        public void Dispose()
        {
            // Disposes the three objects that own resources, in the reverse of the order they were
            // created.
            Download.Dispose();
            DeviceManager.Dispose();
            CloudUpdateManager.Dispose();
        }
    }

    /// <summary>
    /// Serves a folder of the test over HTTP on 127.0.0.1 at /dataserv/Update, as the update server would.
    /// </summary>
    internal sealed class CloudFolderServer : IDisposable
    {
        private readonly HttpListener m_listener = new HttpListener();
        private readonly string m_sFolder;

        public CloudFolderServer(string _sFolder)
        {
            m_sFolder = _sFolder;
            // Port 0 lets the operating system pick a free port; the listener is stopped again,
            // and HttpListener binds that port below.
            TcpListener portFinder = new TcpListener(IPAddress.Loopback, 0);
            portFinder.Start();
            int nPort = ((IPEndPoint)portFinder.LocalEndpoint).Port;
            portFinder.Stop();

            // HttpListener prefixes must end with a slash.
            m_listener.Prefixes.Add("http://127.0.0.1:" + nPort + "/");
            m_listener.Start();
            Url = "http://127.0.0.1:" + nPort + "/dataserv/Update";
            // A background thread does not keep the test process alive.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public string Url { get; }
        public List<string> Requests { get; } = new List<string>();

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                // GetContext throws once Dispose closes the listener; returning then ends the
                // thread.
                try { context = m_listener.GetContext(); }
                catch (Exception) { return; }

                string sPath = context.Request.Url.AbsolutePath;
                // Paths are recorded under a lock in arrival order; the cloud test compares them
                // as a sequence.
                lock (Requests) { Requests.Add(sPath); }
                // GetFileName keeps only the last path segment, so /dataserv/Update/x.zip maps to
                // x.zip in the served folder.
                string sFile = Path.Combine(m_sFolder, Path.GetFileName(sPath));
                // Only existing files under /dataserv/Update/ are sent, with their byte length;
                // anything else gets 404, which the missing-list case relies on.
                if (sPath.StartsWith("/dataserv/Update/") && File.Exists(sFile))
                {
                    byte[] baData = File.ReadAllBytes(sFile);
                    context.Response.ContentLength64 = baData.Length;
                    context.Response.OutputStream.Write(baData, 0, baData.Length);
                }
                else
                {
                    context.Response.StatusCode = 404;
                }
                // Close sends the response and frees the context.
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            m_listener.Close();
        }
    }

    /// <summary>
    /// The update-data jobs (jobs.md 6-10, 12) through the add-in's own classes, called as the views call them.
    /// </summary>
    [Collection("UpdateDataJobs")]
    public class UpdateDataJobsTests
    {
        /// <summary>
        /// Matches version="0102" of Update_1.srec in the default meta file.
        /// </summary>
        private const ushort wAPP_VERSION = 0x0102;

        [Fact]
        public void ImportedContainerIsStoredInTheProjectAndOffersANewerVersionToItsDevice()
        {
            using (TestProject test = new TestProject())
            using (UpdateDataChain chain = new UpdateDataChain(test))
            {
                // The import must succeed before the reload; the return value is the import
                // result.
                Assert.True(chain.ImportAndReload(test.WriteContainer("ZVX_TEST_0102.zip")));

                // The device is at 0x0101 according to the release-notes test, and the container
                // offers 0x0102, so the newer version is reported.
                Assert.Equal(wAPP_VERSION, chain.UpdateDataManager.GetLatestFirmwareAppVersionForDevice(chain.Updatable(test)));

                // The same container again is already stored.
                Assert.True(chain.UpdateFileManager.ExistsDataOfUpdateFile(Path.Combine(test.Folder, "ZVX_TEST_0102.zip")));
            }
        }

        [Fact]
        public void CloudUpdateFetchesTheListedContainersFromTheConfiguredUrl()
        {
            using (TestProject test = new TestProject())
            {
                // The add-in's download folder (%LOCALAPPDATA%\Dratalix GmbH\ServiceApp) lies in the test folder; the
                // tests of the collection "UpdateDataJobs" run one at a time.
                CSDLConst.sDOWNLOAD_DATA_FOLDER = Path.Combine(test.Folder, "Download");
                // The server hands out this folder; the download folder is a separate one, so a
                // fetched file is a real copy.
                string sServed = Directory.CreateDirectory(Path.Combine(test.Folder, "served")).FullName;
                // The container goes into the served folder, not into the test folder.
                test.WriteContainer("ZVX_TEST_0102.zip", null, TestProject.sSREC_APP, sServed);
                // The list names one container per line.
                File.WriteAllText(Path.Combine(sServed, "Updatelist.txt"), "ZVX_TEST_0102.zip\r\n");

                using (CloudFolderServer server = new CloudFolderServer(sServed))
                using (UpdateDataChain chain = new UpdateDataChain(test))
                {
                    // The configured cloud update URL names the server; then as TDUV.Init and TDUV.OnCloudUpdateManager_CloudUpdate_CompleteEvent.
                    chain.EtsInfo.ConfigParameters.CloudUpdateUrl.Value = server.Url;
                    // The value is read back through the parameter and checked with the add-in's
                    // own URL test before use.
                    string sUrl = chain.EtsInfo.ConfigParameters.CloudUpdateUrl.Value;
                    Assert.True(CSHelper.IsValidUrlString(sUrl));
                    // Fetched containers are stored in the download folder given here.
                    chain.CloudUpdateManager.InitCloudUpdate(sUrl, "Updatelist.txt", CSDLConst.sDOWNLOAD_DATA_FOLDER);
                    CSCloudUpdateWorkerResult result = chain.RunCloudUpdate();
                    // The worker only fetches; storing its containers in the project is a separate
                    // step.
                    Assert.True(chain.UpdateFileManager.PersistUpdateContainerFiles(result.UpdateContainerFiles));

                    // The list is fetched first, then the one container it names.
                    Assert.Equal(new[] { "/dataserv/Update/Updatelist.txt", "/dataserv/Update/ZVX_TEST_0102.zip" }, server.Requests);
                    Assert.True(File.Exists(Path.Combine(CSDLConst.sDOWNLOAD_DATA_FOLDER, "ZVX_TEST_0102.zip")));
                    Assert.Equal(CSECloudUpdateState.cusUpdated, chain.CloudUpdateManager.CloudUpdateState);
                    // The stored tick count must equal the manager's last-update time.
                    Assert.Equal(chain.CloudUpdateManager.LastCloudUpdate.Value.Ticks, chain.ProjectConfigParameters.DateTimeOfLastCloudUpdate.Value);
                    // Reloads the devices so the device cache sees the newly stored data.
                    chain.DeviceManager.DoLoadDevicesFromEtsProjectSync(chain.UpdateDataManager.GetDictionaryOfHardwareTypesForAllManufacturers(), (n, o) => false);
                    Assert.Equal(wAPP_VERSION, chain.UpdateDataManager.GetLatestFirmwareAppVersionForDevice(chain.Updatable(test)));

                    // A second run finds the container in the local folder and does not fetch it again.
                    server.Requests.Clear();
                    // The second run requests only the list, because the container already exists
                    // in the download folder.
                    Assert.True(chain.RunCloudUpdate().Success);
                    Assert.Equal(new[] { "/dataserv/Update/Updatelist.txt" }, server.Requests);
                }
            }
        }

        [Fact]
        public void DeletingUpdateDataRemovesStoredDataTempFilesAndTheDateOfTheLastCloudUpdate()
        {
            using (TestProject test = new TestProject())
            using (UpdateDataChain chain = new UpdateDataChain(test))
            {
                // Points the download folder into the test folder before the import.
                CSDLConst.sDOWNLOAD_DATA_FOLDER = Path.Combine(test.Folder, "Download");
                chain.ImportAndReload(test.WriteContainer("ZVX_TEST_0102.zip"));
                // A subfolder and a list file are placed in the download folder so
                // DeleteTempUpdateFiles has something to remove.
                Directory.CreateDirectory(Path.Combine(CSDLConst.sDOWNLOAD_DATA_FOLDER, "ZVX_TEST_0102"));
                File.WriteAllText(Path.Combine(CSDLConst.sDOWNLOAD_DATA_FOLDER, "Updatelist.txt"), "ZVX_TEST_0102.zip");
                // A nonzero tick count, so the reset can be seen.
                chain.ProjectConfigParameters.DateTimeOfLastCloudUpdate.Value = DateTime.Now.Ticks;
                Assert.True(chain.UpdateDataManager.Exists());

                // TDUV.DeleteUpdateFileDataAndTempFilesAndResetDateTimeOfLastCloudUpdate, then the device reload.
                chain.UpdateDataManager.DeleteUpdateData();
                // Empties the download folder; the folder itself stays, as the empty check below
                // shows.
                chain.UpdateFileManager.DeleteTempUpdateFiles();
                // Resets both the manager's last-update time and the stored tick count.
                chain.CloudUpdateManager.ResetDateTimeOfLastCloudUpdate();
                // Reloads with no stored hardware types left.
                chain.DeviceManager.DoLoadDevicesFromEtsProjectSync(chain.UpdateDataManager.GetDictionaryOfHardwareTypesForAllManufacturers(), (n, o) => false);

                Assert.False(chain.UpdateDataManager.Exists());
                Assert.Null(CSUpdateDataManager.ReadUpdateContainerData(chain.Log, chain.DataManager));
                Assert.False(chain.DataManager.Exists());
                Assert.Empty(Directory.EnumerateFileSystemEntries(CSDLConst.sDOWNLOAD_DATA_FOLDER));
                Assert.Null(chain.CloudUpdateManager.LastCloudUpdate);
                Assert.Equal(0, chain.ProjectConfigParameters.DateTimeOfLastCloudUpdate.Value);
                // With no stored data, no device matches, so the cache is empty.
                Assert.Empty(chain.DeviceManager.GetListOfCachedDevices());
            }
        }

        [Fact]
        public void ReleaseNotesOfTheDevicesFirmwareVersionComeFromTheStoredData()
        {
            using (TestProject test = new TestProject())
            {
                // The first chain stores the import in the project and is disposed before the
                // second chain reads it.
                using (UpdateDataChain importing = new UpdateDataChain(test))
                {
                    importing.ImportAndReload(test.WriteContainer("ZVX_TEST_0102.zip"));
                }

                // A new chain over the same project reads what the import stored.
                using (UpdateDataChain chain = new UpdateDataChain(test))
                {
                    // Devices must be loaded before Updatable can find one in the cache.
                    chain.DeviceManager.DoLoadDevicesFromEtsProjectSync(chain.UpdateDataManager.GetDictionaryOfHardwareTypesForAllManufacturers(), (n, o) => false);
                    ICSDevice device = chain.Updatable(test);
                    string sLanguage = chain.EtsInfo.GetActualTwoLetterISOLanguageName();

                    // Asks for the notes of version 0x0102 in the ETS language, which is "en".
                    CSLanguageDependentMetaReleaseNotes notes = chain.UpdateDataManager.GetReleaseNotesForDeviceFWVersion(device, wAPP_VERSION, sLanguage);
                    Assert.Equal(new[] { "Fixed bus timing issue" }, notes.Changelog);
                    Assert.Equal(new[] { "Firmware 1.2.0 for test device" }, notes.ReleaseNotes);

                    // ReleaseNotesView: the latest version's notes; a language without notes falls back to English.
                    CSMetaDataReleaseNotes latest = chain.UpdateDataManager.GetMetaDataReleaseNotesForLatestFirmwareVersionForDevice(device, "de", null);
                    // "1.2.0" is the application SWVersion in the meta file. A "de" request gets
                    // the EN notes, because the container has no German notes.
                    Assert.Equal("1.2.0", latest.AppVersion);
                    Assert.True(latest.IsLatestVersion);
                    Assert.Equal(notes.ReleaseNotes, latest.ReleaseNotes.ReleaseNotes);
                    // No container describes version 0x0101, so there are no notes for it.
                    Assert.Null(chain.UpdateDataManager.GetReleaseNotesForDeviceFWVersion(device, 0x0101, sLanguage));
                }
            }
        }

        [Fact]
        public void PreparingAnUpdateOffersTheNewerVersionAndSumsTheImageBytesForTheDuration()
        {
            using (TestProject test = new TestProject())
            using (UpdateDataChain chain = new UpdateDataChain(test))
            {
                chain.ImportAndReload(test.WriteContainer("ZVX_TEST_0102.zip"));
                ICSDevice device = chain.Updatable(test);
                CSDownload download = chain.Download;
                // The check job sets the device's state; a newer container version gives dsUpdate.
                chain.Run(download.CheckDevicesWorker,
                    () => download.CheckDevicesWorker.DoCheckDevices(new List<ICSDevice> { device }, true, null));
                Assert.Equal(EnumDeviceState.dsUpdate, device.Info.State);

                // PrepareUpdateView.UpdateViewSelectFWComboBox: the versions offered.
                List<IUpdateDataEntrySoftwareApp> liDowndates = null, liUpdates = null;
                // Both lists are filled through ref; with only version 0x0102 stored, there is no
                // older version to offer.
                chain.UpdateDataManager.GetFirmwareDataInfoForDevice(device, ref liDowndates, ref liUpdates);
                Assert.Empty(liDowndates);
                Assert.Equal(new[] { wAPP_VERSION }, liUpdates.Select(u => u.Version).ToArray());

                // TDUV.DetermineSRecordDataForDownloadAsync: application 48 bytes + updater 16 bytes (the device's updater is older).
                RunWorkerCompletedEventArgs completed = chain.Run(download.DetermineSRecordDataForDownloadWorker,
                    () => download.DetermineSRecordDataForDownloadWorker.DoDetermineSRecordDataForDownload(new List<ICSDevice> { device }, wAPP_VERSION, false, chain.UpdateDataManager));
                // 48 application bytes plus 16 updater bytes give 64.
                CSDetermineSRecordDataForDownloadWorkerResult result = (CSDetermineSRecordDataForDownloadWorkerResult)completed.Result;
                Assert.Equal(64ul, result.TotalNumberOfSRecordDataBytes);
                // The download object keeps the same total that the job reported.
                Assert.Equal(64ul, ((IDownload)download).GetTotalNumberOfSRecordDataBytes());
                Assert.Empty(result.DevicesToBeCommissioned);

                // TDUV.FillListOfDevicesToBeCommissionedAsync: the container asks for no ETS commissioning.
                completed = chain.Run(chain.UpdateDataManager.DetermineDevicesToBeCommissionedWorker,
                    () => chain.UpdateDataManager.DetermineDevicesToBeCommissionedWorker.DoDetermineDevicesToBeCommissioned(new List<ICSDevice> { device }, wAPP_VERSION, false, false));
                // The container sets ets-commissioning="false", so no device is listed for
                // commissioning.
                Assert.Empty(((CSDetermineDevicesToBeCommissionedWorkerResult)completed.Result).DevicesToBeCommissioned);
            }
        }

        [Fact]
        public void SchedulerTimerElapsesOnItsDispatcherAndAnImmediateStartIsAManualRaise()
        {
            // Senders are recorded in order; the list is touched only on the dispatcher thread.
            List<object> liSenders = new List<object>();
            TimerWrapper timer = null;
            System.Diagnostics.Stopwatch stopwatch = System.Diagnostics.Stopwatch.StartNew();
            long nElapsedMs = 0;
            // The timer is created and the dispatcher runs on this new thread, so its ticks arrive
            // there while the test thread only waits.
            Thread dispatcherThread = new Thread(() =>
            {
                // TDUV.StartFWDownloadScheduler: a time not after now raises at once, a later time starts the timer.
                timer = new TimerWrapper();
                timer.Elapsed += (s, e) =>
                {
                    liSenders.Add(s);
                    // Raise passes a null sender and a real tick passes the timer, which the
                    // assertion on liSenders relies on.
                    if (s != null)
                    {
                        nElapsedMs = stopwatch.ElapsedMilliseconds;
                        timer.StopTimer();
                        // Stops the timer and ends Dispatcher.Run, which lets the thread dispose
                        // the timer and exit.
                        Dispatcher.CurrentDispatcher.InvokeShutdown();
                    }
                };
                // A time not after now raises at once, with a null sender and before any tick.
                timer.Raise(DateTime.Now);
                // The interval is set before StartTimer, so the first tick comes about 200 ms
                // later.
                timer.IntervalInMilliseconds = 200;
                timer.StartTimer();
                Dispatcher.Run();
                timer.Dispose();
            });
            dispatcherThread.Start();
            // If no tick ends the dispatcher within 10 seconds, the test fails instead of hanging.
            Assert.True(dispatcherThread.Join(TimeSpan.FromSeconds(10)), "timer did not elapse");
            Assert.Equal(new object[] { null, timer }, liSenders);
            // The stopwatch starts before the thread does, so the measured time covers at least
            // the 200 ms interval. The 190 ms floor leaves room for timer resolution, and 5000 ms
            // leaves room for a slow machine.
            Assert.InRange(nElapsedMs, 190, 5000);
        }
    }
}
