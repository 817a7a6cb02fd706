using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Threading;
using System.Xml;

using Dratalix.CS.ServiceApp;
using Dratalix.CS.ServiceApp.Data;
using Dratalix.CS.ServiceApp.Data.Persister;
using Dratalix.CS.ServiceApp.Manufacturer;
using Dratalix.CS.ServiceApp.Timer;
using Knx.Ets.Sdk.AddIns.AddInViews;
using Xunit;

[assembly: Xunit.TestFramework("Zenvidex.CS.ServiceApp.Tests.LocalAppDataTestFramework", "Zenvidex.CS.ServiceApp.Tests")]

namespace Zenvidex.CS.ServiceApp.Tests
{
    /// <summary>
    /// The add-in keeps downloaded containers in %LOCALAPPDATA%\Dratalix GmbH\ServiceApp (CSDLConst.sDOWNLOAD_DATA_FOLDER,
    /// fixed at the first use of CSDLConst). Under Mono that folder is $XDG_DATA_HOME (default ~/.local/share), so before any
    /// test runs the test process points XDG_DATA_HOME at a temporary folder of its own, deleted when the run ends.
    /// </summary>
    public class LocalAppDataTestFramework : Xunit.Sdk.XunitTestFramework
    {
        public LocalAppDataTestFramework(Xunit.Abstractions.IMessageSink _messageSink) : base(_messageSink)
        {
            string sFolder = Path.Combine(Path.GetTempPath(), "zvx-appdata-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", sFolder);
            DisposalTracker.Add(new FolderRemover(sFolder));
        }

        private sealed class FolderRemover : IDisposable
        {
            private readonly string m_sFolder;
            public FolderRemover(string _sFolder) { m_sFolder = _sFolder; }
            public void Dispose() { if (Directory.Exists(m_sFolder)) Directory.Delete(m_sFolder, true); }
        }
    }

    /// <summary>
    /// The update-data objects of the add-in, built as ServiceApp.Initialize/GetAddInUI and TabItemDeviceUpdateView.Init
    /// build them, over the stand-in project.
    /// </summary>
    internal sealed class UpdateDataChain : IDisposable
    {
        public UpdateDataChain(TestProject _test, string _sCloudUpdateUrl = null)
        {
            string sAddinFolder = Path.GetDirectoryName(new Uri(typeof(CSUpdateFileManager).Assembly.CodeBase).LocalPath);
            XmlDocument configuration = new XmlDocument();
            configuration.Load(Path.Combine(sAddinFolder, "Config.xml"));
            if (_sCloudUpdateUrl != null)
            {
                ((XmlElement)configuration.SelectSingleNode("//Parameter[@Name='CloudUpdateUrl']")).SetAttribute("Value", _sCloudUpdateUrl);
            }

            Log = _test.Logger;
            Project = _test.ProjectAdapter;
            IInitializationContext context = new InitializationContext(_test.Project, configuration, null);
            IConfigParameters configParameters = new CSConfigParameters(Log, configuration, null, sAddinFolder, new CSConfigParametersDefaultsOem());
            EtsInfo = new CSEtsInfo(Log, new DranoTra.Ets.Sdk.AddIns.AddInViews.InitializationContextAdapter(context), TestProject.sAPP_ID, configParameters);
            ProjectConfigParameters = new CSProjectConfigParameters(Log, null, sAddinFolder);

            IDataPersister dataPersister = new CSAddinDataPersister(Log, Project, TestProject.sAPP_ID);
            DataManager = new CSAddinDataManager(Log, Project, TestProject.sAPP_ID, dataPersister);
            UpdateDataManager = new CSUpdateDataManager(Log, EtsInfo, Project, DataManager,
                CSUpdateDataManager.ReadUpdateContainerData(Log, DataManager) ?? new UpdateContainerData());
            UpdateFileManager = new CSUpdateFileManager(Log, EtsInfo, Project, UpdateDataManager);
            CloudUpdateManager = new CSCloudUpdateManager(Log, EtsInfo, ProjectConfigParameters, UpdateFileManager);
            DeviceManager = new CSDeviceManager(Log, Project, UpdateDataManager, null);
            DeviceManager.Init(new ManufacturerSettings().SupportedManufacturers);
        }

        public ILogger Log { get; }
        public DranoTra.Ets.Sdk.Project.IProject Project { get; }
        public IEtsInfo EtsInfo { get; }
        public IProjectConfigParameters ProjectConfigParameters { get; }
        public IDataManager DataManager { get; }
        public IUpdateDataManager UpdateDataManager { get; }
        public IUpdateFileManager UpdateFileManager { get; }
        public CSCloudUpdateManager CloudUpdateManager { get; }
        public IDeviceManager DeviceManager { get; }

        /// <summary> TDUV.DoImportFirmwareFileToEts, then the device reload of TDUV.ImportFirmwareFiles. </summary>
        public bool ImportAndReload(string _sContainerPath)
        {
            bool fImported = UpdateFileManager.GenerateAndPersistUpdateData(_sContainerPath);
            DeviceManager.DoLoadDevicesFromEtsProjectSync(UpdateDataManager.GetDictionaryOfHardwareTypesForAllManufacturers(), (n, o) => false);
            return fImported;
        }

        /// <summary> TDUV.DoCloudUpdate, waiting (bounded) for the manager's completion. </summary>
        public CSCloudUpdateWorkerResult RunCloudUpdate()
        {
            return (CSCloudUpdateWorkerResult)WaitForCompletion(h => CloudUpdateManager.CloudUpdateCompleteEvent += h,
                h => CloudUpdateManager.CloudUpdateCompleteEvent -= h, CloudUpdateManager.DoCloudUpdate).Result;
        }

        /// <summary> Starts a worker and waits (bounded) for its completion, which must carry no error. </summary>
        public static RunWorkerCompletedEventArgs WaitForCompletion(IBackgroundWorker _worker, Action _start)
        {
            return WaitForCompletion(h => _worker.CompleteEvent += h, h => _worker.CompleteEvent -= h, _start);
        }

        private static RunWorkerCompletedEventArgs WaitForCompletion(Action<EventHandler<RunWorkerCompletedEventArgs>> _add,
            Action<EventHandler<RunWorkerCompletedEventArgs>> _remove, Action _start)
        {
            RunWorkerCompletedEventArgs completed = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                EventHandler<RunWorkerCompletedEventArgs> handler = (s, e) => { completed = e; done.Set(); };
                _add(handler);
                _start();
                bool fDone = done.Wait(TimeSpan.FromSeconds(30));
                _remove(handler);
                Assert.True(fDone, "worker did not complete");
            }
            Assert.Null(completed.Error);
            return completed;
        }

        public ICSDevice Updatable(TestProject _test)
        {
            return DeviceManager.GetDeviceFromCache(_test.Updatable.Id);
        }

        public void Dispose()
        {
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
            TcpListener portFinder = new TcpListener(IPAddress.Loopback, 0);
            portFinder.Start();
            int nPort = ((IPEndPoint)portFinder.LocalEndpoint).Port;
            portFinder.Stop();

            m_listener.Prefixes.Add("http://127.0.0.1:" + nPort + "/");
            m_listener.Start();
            Url = "http://127.0.0.1:" + nPort + "/dataserv/Update";
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public string Url { get; }
        public List<string> Requests { get; } = new List<string>();

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = m_listener.GetContext(); }
                catch (Exception) { return; }

                string sPath = context.Request.Url.AbsolutePath;
                lock (Requests) { Requests.Add(sPath); }
                string sFile = Path.Combine(m_sFolder, Path.GetFileName(sPath));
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
        private const ushort wAPP_VERSION = 0x0102;

        [Fact]
        public void ImportedContainerIsStoredInTheProjectAndOffersANewerVersionToItsDevice()
        {
            using (TestProject test = new TestProject())
            using (UpdateDataChain chain = new UpdateDataChain(test))
            {
                Assert.True(chain.ImportAndReload(test.WriteContainer("ZVX_TEST_0102.zip")));

                // Only the device of manufacturer 539 with the container's hardware type is loaded.
                Assert.Equal(new[] { test.Updatable.Id }, chain.DeviceManager.GetListOfCachedDevices().Select(d => d.Device.Id).ToArray());
                Assert.Equal(wAPP_VERSION, chain.UpdateDataManager.GetLatestFirmwareAppVersionForDevice(chain.Updatable(test)));

                // Stored in the project: a data manager reading the project afresh finds the container and its images.
                IUpdateContainerData stored = CSUpdateDataManager.ReadUpdateContainerData(chain.Log, chain.DataManager);
                UpdateContainerFile file = stored.Files.Single();
                Assert.Equal(new ushort[] { TestProject.wMANUFACTURER }, file.ManufacturerIds.Cast<ushort>().ToArray());
                Assert.All(file.UpdateDataEntries.Cast<IUpdateDataEntry>(), entry => Assert.NotEmpty(entry.Data));
                IUpdateDataManager reread = new CSUpdateDataManager(chain.Log, chain.EtsInfo, chain.Project, chain.DataManager, stored);
                Assert.True(reread.IsUpdateDataValid());

                // The same container again is already stored.
                Assert.True(chain.UpdateFileManager.ExistsDataOfUpdateFile(Path.Combine(test.Folder, "ZVX_TEST_0102.zip")));
            }
        }

        [Fact]
        public void CloudUpdateFetchesTheListedContainersFromTheConfiguredUrl()
        {
            using (TestProject test = new TestProject())
            {
                string sServed = Directory.CreateDirectory(Path.Combine(test.Folder, "served")).FullName;
                test.WriteContainer("ZVX_TEST_0102.zip", null, TestProject.sSREC_APP, sServed);
                File.WriteAllText(Path.Combine(sServed, "Updatelist.txt"), "ZVX_TEST_0102.zip\r\n");

                using (CloudFolderServer server = new CloudFolderServer(sServed))
                using (UpdateDataChain chain = new UpdateDataChain(test, server.Url))
                {
                    // As TDUV.Init and TDUV.OnCloudUpdateManager_CloudUpdate_CompleteEvent.
                    chain.UpdateFileManager.DeleteTempUpdateFiles();
                    string sUrl = chain.EtsInfo.ConfigParameters.CloudUpdateUrl.Value;
                    Assert.True(CSHelper.IsValidUrlString(sUrl));
                    chain.CloudUpdateManager.InitCloudUpdate(sUrl, "Updatelist.txt", CSDLConst.sDOWNLOAD_DATA_FOLDER);
                    CSCloudUpdateWorkerResult result = chain.RunCloudUpdate();
                    Assert.True(chain.UpdateFileManager.PersistUpdateContainerFiles(result.UpdateContainerFiles));

                    Assert.Equal(new[] { "/dataserv/Update/Updatelist.txt", "/dataserv/Update/ZVX_TEST_0102.zip" }, server.Requests);
                    Assert.True(File.Exists(Path.Combine(CSDLConst.sDOWNLOAD_DATA_FOLDER, "ZVX_TEST_0102.zip")));
                    Assert.Equal(CSECloudUpdateState.cusUpdated, chain.CloudUpdateManager.CloudUpdateState);
                    Assert.Equal(chain.CloudUpdateManager.LastCloudUpdate.Value.Ticks, chain.ProjectConfigParameters.DateTimeOfLastCloudUpdate.Value);
                    chain.DeviceManager.DoLoadDevicesFromEtsProjectSync(chain.UpdateDataManager.GetDictionaryOfHardwareTypesForAllManufacturers(), (n, o) => false);
                    Assert.Equal(wAPP_VERSION, chain.UpdateDataManager.GetLatestFirmwareAppVersionForDevice(chain.Updatable(test)));

                    // A second run finds the container in the local folder and does not fetch it again.
                    server.Requests.Clear();
                    Assert.True(chain.RunCloudUpdate().Success);
                    Assert.Equal(new[] { "/dataserv/Update/Updatelist.txt" }, server.Requests);
                    chain.UpdateFileManager.DeleteTempUpdateFiles();
                }
            }
        }

        [Fact]
        public void DeletingUpdateDataRemovesStoredDataTempFilesAndTheDateOfTheLastCloudUpdate()
        {
            using (TestProject test = new TestProject())
            using (UpdateDataChain chain = new UpdateDataChain(test))
            {
                chain.ImportAndReload(test.WriteContainer("ZVX_TEST_0102.zip"));
                Directory.CreateDirectory(Path.Combine(CSDLConst.sDOWNLOAD_DATA_FOLDER, "ZVX_TEST_0102"));
                File.WriteAllText(Path.Combine(CSDLConst.sDOWNLOAD_DATA_FOLDER, "Updatelist.txt"), "ZVX_TEST_0102.zip");
                chain.ProjectConfigParameters.DateTimeOfLastCloudUpdate.Value = DateTime.Now.Ticks;
                Assert.True(chain.UpdateDataManager.Exists());

                // TDUV.DeleteUpdateFileDataAndTempFilesAndResetDateTimeOfLastCloudUpdate, then the device reload.
                chain.UpdateDataManager.DeleteUpdateData();
                chain.UpdateFileManager.DeleteTempUpdateFiles();
                chain.CloudUpdateManager.ResetDateTimeOfLastCloudUpdate();
                chain.DeviceManager.DoLoadDevicesFromEtsProjectSync(chain.UpdateDataManager.GetDictionaryOfHardwareTypesForAllManufacturers(), (n, o) => false);

                Assert.False(chain.UpdateDataManager.Exists());
                Assert.Null(CSUpdateDataManager.ReadUpdateContainerData(chain.Log, chain.DataManager));
                Assert.False(chain.DataManager.Exists());
                Assert.Empty(Directory.EnumerateFileSystemEntries(CSDLConst.sDOWNLOAD_DATA_FOLDER));
                Assert.Null(chain.CloudUpdateManager.LastCloudUpdate);
                Assert.Equal(0, chain.ProjectConfigParameters.DateTimeOfLastCloudUpdate.Value);
                Assert.Empty(chain.DeviceManager.GetListOfCachedDevices());
            }
        }

        [Fact]
        public void ReleaseNotesOfTheDevicesFirmwareVersionComeFromTheStoredData()
        {
            using (TestProject test = new TestProject())
            {
                using (UpdateDataChain importing = new UpdateDataChain(test))
                {
                    importing.ImportAndReload(test.WriteContainer("ZVX_TEST_0102.zip"));
                }

                // A new chain over the same project reads what the import stored.
                using (UpdateDataChain chain = new UpdateDataChain(test))
                {
                    chain.DeviceManager.DoLoadDevicesFromEtsProjectSync(chain.UpdateDataManager.GetDictionaryOfHardwareTypesForAllManufacturers(), (n, o) => false);
                    ICSDevice device = chain.Updatable(test);
                    string sLanguage = chain.EtsInfo.GetActualTwoLetterISOLanguageName();

                    CSLanguageDependentMetaReleaseNotes notes = chain.UpdateDataManager.GetReleaseNotesForDeviceFWVersion(device, wAPP_VERSION, sLanguage);
                    Assert.Equal(new[] { "Fixed bus timing issue" }, notes.Changelog);
                    Assert.Equal(new[] { "Firmware 1.2.0 for test device" }, notes.ReleaseNotes);

                    // ReleaseNotesView: the latest version's notes; a language without notes falls back to English.
                    CSMetaDataReleaseNotes latest = chain.UpdateDataManager.GetMetaDataReleaseNotesForLatestFirmwareVersionForDevice(device, "de", null);
                    Assert.Equal("1.2.0", latest.AppVersion);
                    Assert.True(latest.IsLatestVersion);
                    Assert.Equal(notes.ReleaseNotes, latest.ReleaseNotes.ReleaseNotes);
                    Assert.Null(chain.UpdateDataManager.GetReleaseNotesForDeviceFWVersion(device, 0x0101, sLanguage));
                }
            }
        }

        [Fact]
        public void PreparingAnUpdateOffersTheNewerVersionAndSumsTheImageBytesForTheDuration()
        {
            using (TestProject test = new TestProject())
            using (UpdateDataChain chain = new UpdateDataChain(test))
            using (CSDownload download = new CSDownload(chain.Log, chain.EtsInfo, chain.Project, chain.ProjectConfigParameters, chain.DeviceManager, chain.UpdateDataManager))
            {
                chain.ImportAndReload(test.WriteContainer("ZVX_TEST_0102.zip"));
                ICSDevice device = chain.Updatable(test);
                UpdateDataChain.WaitForCompletion(download.CheckDevicesWorker,
                    () => download.CheckDevicesWorker.DoCheckDevices(new List<ICSDevice> { device }, true, null));
                Assert.Equal(EnumDeviceState.dsUpdate, device.Info.State);

                // PrepareUpdateView.UpdateViewSelectFWComboBox: the versions offered.
                List<IUpdateDataEntrySoftwareApp> liDowndates = null, liUpdates = null;
                chain.UpdateDataManager.GetFirmwareDataInfoForDevice(device, ref liDowndates, ref liUpdates);
                Assert.Empty(liDowndates);
                Assert.Equal(new[] { wAPP_VERSION }, liUpdates.Select(u => u.Version).ToArray());

                // TDUV.DetermineSRecordDataForDownloadAsync: application 48 bytes + updater 16 bytes (the device's updater is older).
                RunWorkerCompletedEventArgs completed = UpdateDataChain.WaitForCompletion(download.DetermineSRecordDataForDownloadWorker,
                    () => download.DetermineSRecordDataForDownloadWorker.DoDetermineSRecordDataForDownload(new List<ICSDevice> { device }, wAPP_VERSION, false, chain.UpdateDataManager));
                CSDetermineSRecordDataForDownloadWorkerResult result = (CSDetermineSRecordDataForDownloadWorkerResult)completed.Result;
                Assert.Equal(64ul, result.TotalNumberOfSRecordDataBytes);
                Assert.Equal(64ul, ((IDownload)download).GetTotalNumberOfSRecordDataBytes());
                Assert.Empty(result.DevicesToBeCommissioned);

                // TDUV.FillListOfDevicesToBeCommissionedAsync: the container asks for no ETS commissioning.
                completed = UpdateDataChain.WaitForCompletion(chain.UpdateDataManager.DetermineDevicesToBeCommissionedWorker,
                    () => chain.UpdateDataManager.DetermineDevicesToBeCommissionedWorker.DoDetermineDevicesToBeCommissioned(new List<ICSDevice> { device }, wAPP_VERSION, false, false));
                Assert.Empty(((CSDetermineDevicesToBeCommissionedWorkerResult)completed.Result).DevicesToBeCommissioned);
            }
        }

        [Fact]
        public void SchedulerTimerElapsesOnItsDispatcherAndAnImmediateStartIsAManualRaise()
        {
            List<object> liSenders = new List<object>();
            TimerWrapper timer = null;
            System.Diagnostics.Stopwatch stopwatch = System.Diagnostics.Stopwatch.StartNew();
            long nElapsedMs = 0;
            Thread dispatcherThread = new Thread(() =>
            {
                // TDUV.StartFWDownloadScheduler: a time not after now raises at once, a later time starts the timer.
                timer = new TimerWrapper();
                timer.Elapsed += (s, e) =>
                {
                    liSenders.Add(s);
                    if (s != null)
                    {
                        nElapsedMs = stopwatch.ElapsedMilliseconds;
                        timer.StopTimer();
                        Dispatcher.CurrentDispatcher.InvokeShutdown();
                    }
                };
                timer.Raise(DateTime.Now);
                timer.IntervalInMilliseconds = 200;
                timer.StartTimer();
                Dispatcher.Run();
                timer.Dispose();
            });
            dispatcherThread.Start();
            Assert.True(dispatcherThread.Join(TimeSpan.FromSeconds(10)), "timer did not elapse");
            Assert.Equal(new object[] { null, timer }, liSenders);
            Assert.InRange(nElapsedMs, 190, 5000);
        }
    }
}
