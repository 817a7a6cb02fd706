/*
 * Drives each device job of the add-in against a simulated bus device, then reads the simulation
 * back: its memory, its interface object properties, its restart and factory reset counters, and
 * the device state the add-in keeps. Bench builds the add-in chain on a TestProject, imports an
 * update container and sets the image versions, so its tests start with 1.1.5 in the device cache;
 * the load test uses the bare chain instead. Most tests call Device, then Check, then the job
 * under test, and the check sets the device state that later assertions build on. Every worker
 * call goes through Run, and its Result is cast to that worker's own result type.
 */
using System.Collections.Generic;
using System.Linq;

using Dratalix.CS.ServiceApp;
using Dratalix.CS.ServiceApp.Events;
using Dratalix.CS.ServiceApp.Helper;
using Knx.Ets.Common.Types.Enumerations;
using Knx.Ets.Sdk.Network;
using Xunit;

namespace Zenvidex.CS.ServiceApp.Tests
{
    /// <summary>
    /// The device jobs (load, check, download, activate, factory reset, restart, unload) through the add-in's own
    /// classes, built and called the way ServiceApp.GetAddInUI and TabItemDeviceUpdateView build and call them.
    /// </summary>
    public class DeviceJobsTests
    {
        /// <summary>
        /// The chain of GetAddInUI and TDUV.Init on the stand-in project, with a container imported as TDUV's file
        /// import does and the devices loaded as after that import.
        /// </summary>
        private sealed class Bench : UpdateDataChain
        {
            /// <summary>
            /// ImportAndReload both imports the container and reloads the device cache, so a failed
            /// import fails the test while Bench is being built, not later in an empty cache.
            /// </summary>
            public Bench(TestProject _test) : base(_test)
            {
                Assert.True(ImportAndReload(_test.WriteContainer("ZVX_TEST_0102.zip")));
                // The versions the images report once loaded (formats.md §4.7).
                _test.BusDevice.SetImageVersion(5, 0x0102);
                // These versions come back as the bytes of property 0x19 after a download: 0x0102
                // as 01 02 on object 5, and 0x0005 as 00 05 on object 6.
                _test.BusDevice.SetImageVersion(6, 0x0005);
            }

            public ICSDevice Device(string _sAddress = "1.1.5")
            {
                // Enumerable.Single throws when no cached device, or more than one, has the
                // address, so a device missing from the cache fails the test at once instead of
                // giving null.
                return DeviceManager.GetListOfCachedDevices().Single(d => d.Device.IndividualAddressString == _sAddress);
            }

            public CSCheckDevicesWorkerResult Check(List<ICSDevice> _liDevices, bool _fVerifyHardwareType = true)
            {
                // Passing _fVerifyHardwareType false gives the recheck after activation, which
                // still checks the manufacturer; the trailing null goes to the worker unchanged.
                ICheckDevicesWorker worker = Download.CheckDevicesWorker;
                return (CSCheckDevicesWorkerResult)Run(worker, () => worker.DoCheckDevices(_liDevices, _fVerifyHardwareType, null)).Result;
            }

            /// <summary>
            /// Job 10's S-record determination for "latest version", then the download with TDUV.DoDownload's arguments.
            /// </summary>
            public CSDownloadWorkerResult DownloadLatest(List<ICSDevice> _liDevices)
            {
                IDetermineSRecordDataForDownloadWorker determine = Download.DetermineSRecordDataForDownloadWorker;
                // The determination runs first and its result is dropped; only the download's
                // result goes back to the caller.
                Run(determine, () => determine.DoDetermineSRecordDataForDownload(_liDevices, 0xFFFF, true, UpdateDataManager));
                // These are the arguments TDUV.DoDownload passes: writes without verification into
                // the Entity address space.
                var args = new CSDownloadWorkerArgs(DeviceManager, _liDevices, 233, WriteOptions.NoVerify, ResourceAddressSpace.Entity, 233u, 0u, false);
                return (CSDownloadWorkerResult)Run(Download.DownloadWorker, () => Download.DownloadWorker.DoDownload(args)).Result;
            }
        }

        /// <summary>
        /// Gives the List&lt;ICSDevice&gt; that every worker call takes.
        /// </summary>
        private static List<ICSDevice> List(params ICSDevice[] _aDevices) { return _aDevices.ToList(); }

        [Fact]
        public void LoadDevicesTakesOnlyDevicesOfSupportedManufacturerAndHardwareType()
        {
            using (TestProject test = new TestProject())
            using (UpdateDataChain chain = new UpdateDataChain(test))
            {
                // A container imported without the reload, then the devices loaded as the view's load button does.
                Assert.True(chain.UpdateFileManager.GenerateAndPersistUpdateData(test.WriteContainer("ZVX_TEST_0102.zip")));
                // Run gets the add and remove of the completion handler so it can wait for
                // DeviceCacheLoadDevicesCompleteEvent around the load call; the hardware type
                // dictionary decides which devices the load accepts.
                chain.Run(h => chain.DeviceManager.DeviceCacheLoadDevicesCompleteEvent += h, h => chain.DeviceManager.DeviceCacheLoadDevicesCompleteEvent -= h,
                    () => chain.DeviceManager.DoLoadDevicesFromEtsProject(chain.UpdateDataManager.GetDictionaryOfHardwareTypesForAllManufacturers()));

                // Only 1.1.5 is cached, although the project holds other devices too, such as the
                // one at 0x1106 used in the sort test.
                Assert.Equal(new[] { "1.1.5" }, chain.DeviceManager.GetListOfCachedDevices().Select(d => d.Device.IndividualAddressString).ToArray());
                Assert.Equal(TestProject.baHW_TYPE, chain.Updatable(test).Info.HardwareType);
            }
        }

        [Fact]
        public void CheckDevicesReadsTheObjectsOfTheDeviceAndSetsItsState()
        {
            using (TestProject test = new TestProject())
            using (Bench bench = new Bench(test))
            {
                ICSDevice device = bench.Device();
                // The check reads the versions below from the device's interface objects; an empty
                // FailedDevices means it read all of them.
                Assert.Empty(bench.Check(List(device)).FailedDevices);

                // The device still reports 0x0101, below the 0x0102 Bench sets for the application
                // image, and its state is dsUpdate.
                Assert.Equal(EnumDeviceState.dsUpdate, device.GetDeviceState());
                Assert.Equal(0x0101, device.GetInterfaceObjectDevice().Version);
                Assert.Equal(0x0101, device.GetInterfaceObjectUpdateFirmwareApp(null).Version);
                Assert.Equal(0x0004, device.GetInterfaceObjectUpdateUpdater(null).Version);
            }
        }

        [Fact]
        public void DownloadWritesEveryBlockOfTheImagesAndLeavesTheUpdateOpen()
        {
            using (TestProject test = new TestProject())
            using (Bench bench = new Bench(test))
            {
                ICSDevice device = bench.Device();
                bench.Check(List(device));
                CSDownloadWorkerResult result = bench.DownloadLatest(List(device));

                Assert.Equal(new[] { device }, result.SuccessfulDevices);
                // dsOpenUpdate: the images are written but not yet activated; the activation test
                // carries on from this point.
                Assert.Equal(EnumDeviceState.dsOpenUpdate, device.GetDeviceState());
                // Both images were loaded: updater first (object 6), then the application (object 5) over it at the
                // same allocation base 0x4000: blocks 0x10000-0x1001F and 0x10100-0x1010F at 0x4000 and 0x4100.
                Assert.Equal(new byte[] { 0x00, 0x05 }, test.BusDevice.GetProperty(6, 0x19));
                Assert.Equal(new byte[] { 0x01, 0x02 }, test.BusDevice.GetProperty(5, 0x19));
                // Traced expectation for 0x120 bytes from 0x4000: all start at 0xFF, offsets
                // 0x00-0x1F hold their own offset (0x4000 holds 0x00, 0x401F holds 0x1F), offsets
                // 0x100-0x10F hold 0xA5, so the gap 0x4020-0x40FF and the tail 0x4110-0x411F stay
                // 0xFF.
                byte[] baExpected = Enumerable.Repeat((byte)0xFF, 0x120).ToArray();
                Enumerable.Range(0, 0x20).ToList().ForEach(i => baExpected[i] = (byte)i);
                Enumerable.Range(0x100, 0x10).ToList().ForEach(i => baExpected[i] = 0xA5);
                Assert.Equal(baExpected, test.BusDevice.ReadMemory(0x4000, 0x120));
            }
        }

        [Fact]
        public void ActivationRestartsTheDeviceAndTheRecheckShowsTheNewVersion()
        {
            using (TestProject test = new TestProject())
            using (Bench bench = new Bench(test))
            {
                ICSDevice device = bench.Device();
                bench.Check(List(device));
                bench.DownloadLatest(List(device));

                // Activation takes three steps that hand results on: UpdateFirmware reports the
                // longest activation time, Wait waits that long and passes the update result
                // through ObjectPassThrough, and the recheck runs on CheckableDevicesAfterUpdate
                // without the hardware type check.
                IUpdateFirmwareWorker update = bench.Download.UpdateFirmwareWorker;
                var updateResult = (CSUpdateFirmwareWorkerResult)bench.Run(update, () => update.DoUpdateFirmware(List(device))).Result;
                Assert.Equal(0, updateResult.CountFailedDevices);
                Assert.Equal(1, updateResult.MaxActivationDurationInSeconds);
                IWaitWorker wait = bench.Download.WaitWorker;
                var waitResult = (CSWaitWorkerResult)bench.Run(wait, () => wait.DoWait(updateResult.MaxActivationDurationInSeconds, updateResult)).Result;
                var checkable = ((CSUpdateFirmwareWorkerResult)waitResult.ObjectPassThrough).CheckableDevicesAfterUpdate;
                Assert.Empty(bench.Check(checkable, false).FailedDevices);

                // One restart, from the activation; the state becomes dsNoUpdate because the
                // device now reports 0x0102, the version Bench set for object 5.
                Assert.Equal(1, test.BusDevice.RestartCount);
                Assert.Equal(EnumDeviceState.dsNoUpdate, device.GetDeviceState());
                Assert.Equal(0x0102, device.GetInterfaceObjectDevice().Version);
            }
        }

        [Fact]
        public void FactoryResetResetsTheDeviceAndClearsItsProgrammingFlags()
        {
            using (TestProject test = new TestProject())
            using (Bench bench = new Bench(test))
            {
                ICSDevice device = bench.Device();
                bench.Check(List(device));
                // Both flags are set by hand so that the reset can be seen to clear them.
                test.Updatable.ApplicationProgramLoaded = true;
                test.Updatable.IndividualAddressLoaded = true;

                var liProgress = new List<object>();
                IFactoryResetWorker reset = bench.Download.FactoryResetWorker;
                // This Run call also collects the progress events into liProgress.
                var result = (CSFactoryResetWorkerResult)bench.Run(reset, () => reset.DoFactoryReset(List(device)), liProgress).Result;

                Assert.Equal(0, result.CountFailedDevices);
                Assert.Equal(1, test.BusDevice.FactoryResetCount);
                Assert.Equal(1, test.BusDevice.RestartCount);
                Assert.False(test.Updatable.ApplicationProgramLoaded || test.Updatable.IndividualAddressLoaded);
                // Only the last progress event is checked for EtsCommissioning, so earlier events
                // for the device may have it unset.
                Assert.True(liProgress.Cast<UpdateProgressEventArgs>().Last().EtsCommissioning);
                Assert.Equal(EnumDeviceState.dsUnknown, device.GetDeviceState());
            }
        }

        [Fact]
        public void RestartRestartsTheDeviceAndKeepsItsState()
        {
            using (TestProject test = new TestProject())
            using (Bench bench = new Bench(test))
            {
                ICSDevice device = bench.Device();
                bench.Check(List(device));

                IRestartDevicesWorker restart = bench.Download.RestartDevicesWorker;
                var result = (CSRestartDevicesWorkerResult)bench.Run(restart, () => restart.DoRestartDevices(List(device))).Result;

                Assert.Equal(0, result.CountFailedDevices);
                Assert.Equal(1, test.BusDevice.RestartCount);
                // Unlike the factory reset, the restart leaves the dsUpdate state from the check.
                Assert.Equal(EnumDeviceState.dsUpdate, device.GetDeviceState());
            }
        }

        [Fact]
        public void DeviceThatDoesNotAnswerFailsEveryJob()
        {
            using (TestProject test = new TestProject())
            {
                // A second updatable device that answers, reset before the silent one.
                SimulatedBusDevice second = new SimulatedBusDevice(0x07B0);
                second.SetUpUpdateDevice(TestProject.wMANUFACTURER, TestProject.baHW_TYPE, 0x0001, 0x10, 0x0101, 0x0101, 0x0004, 1);
                test.Project.DefaultInstallation.AllDevices.Add(test.Updatable.Line, 8, "Second", TestProject.wMANUFACTURER, TestProject.baHW_TYPE, test.Updatable.Hardware2Program.ApplicationProgram).BusDevice = second;
                using (Bench bench = new Bench(test))
                {
                    ICSDevice device = bench.Device();
                    ICSDevice other = bench.Device("1.1.8");
                    // Both devices are checked while reachable and only then is the first one
                    // silenced, so every job below meets a device that passed its check.
                    bench.Check(List(other, device));
                    test.BusDevice.IsReachable = false;

                    Assert.True(bench.DownloadLatest(List(device)).FailedDevices.Contains(device));
                    IUpdateFirmwareWorker update = bench.Download.UpdateFirmwareWorker;
                    Assert.Equal(1, ((CSUpdateFirmwareWorkerResult)bench.Run(update, () => update.DoUpdateFirmware(List(device))).Result).CountFailedDevices);
                    IRestartDevicesWorker restart = bench.Download.RestartDevicesWorker;
                    Assert.Equal(1, ((CSRestartDevicesWorkerResult)bench.Run(restart, () => restart.DoRestartDevices(List(device))).Result).CountFailedDevices);
                    // Unload stops at the reachability check, before its UI-thread part.
                    IUnloadDevicesWorker unload = bench.Download.UnloadDevicesWorker;
                    Assert.Equal(1, ((CSUnloadDevicesWorkerResult)bench.Run(unload, () => unload.DoUnloadDevices(List(device), false)).Result).CountFailedDevices);
                    // Only the device that was reset needs commissioning.
                    var liProgress = new List<object>();
                    IFactoryResetWorker reset = bench.Download.FactoryResetWorker;
                    // other is listed first, so its reset runs before the silent device fails; the
                    // commissioning progress for 1.1.8 shows the failure did not stop the list.
                    Assert.Equal(1, ((CSFactoryResetWorkerResult)bench.Run(reset, () => reset.DoFactoryReset(List(other, device)), liProgress).Result).CountFailedDevices);
                    Assert.Equal(new[] { "1.1.8" }, liProgress.Cast<UpdateProgressEventArgs>().Where(p => p.EtsCommissioning).Select(p => p.Device.Device.IndividualAddressString).Distinct().ToArray());
                    // The final check fails the silent device and sets dsError, and no restart or
                    // factory reset ever reached it.
                    Assert.Equal(new[] { device }, bench.Check(List(device)).FailedDevices.Values);
                    Assert.Equal(EnumDeviceState.dsError, device.GetDeviceState());
                    Assert.Equal(0, test.BusDevice.RestartCount + test.BusDevice.FactoryResetCount);
                }
            }
        }

        [Fact]
        public void DeviceOfAnotherManufacturerOrHardwareTypeFailsCheckDownloadAndActivation()
        {
            using (TestProject test = new TestProject())
            using (Bench bench = new Bench(test))
            {
                ICSDevice device = bench.Device();
                bench.Check(List(device));
                // After a good check the device's data is changed: the value written to property
                // 0x4E of object 0 fails only the hardware type check, as the check without it
                // still passes below.
                test.BusDevice.SetProperty(0, 0x4E, PropType.PDT_GENERIC_06, new byte[] { 0, 0, 0, 0x0A, 0x0B, 0x02 });

                Assert.True(bench.DownloadLatest(List(device)).FailedDevices.Contains(device));
                IUpdateFirmwareWorker update = bench.Download.UpdateFirmwareWorker;
                Assert.Equal(1, ((CSUpdateFirmwareWorkerResult)bench.Run(update, () => update.DoUpdateFirmware(List(device))).Result).CountFailedDevices);
                // Object 5 still reports 01 01, so the failed download wrote no image.
                Assert.Equal(new byte[] { 0x01, 0x01 }, test.BusDevice.GetProperty(5, 0x19));
                Assert.Single(bench.Check(List(device)).FailedDevices);
                // Without the hardware type check (recheck after activation) only the manufacturer fails it.
                Assert.Empty(bench.Check(List(device), false).FailedDevices);
                // Changing property 0x0C of object 0 too makes the check fail even without the
                // hardware type check.
                test.BusDevice.SetProperty(0, 0x0C, PropType.PDT_UNSIGNED_INT, new byte[] { 0x00, 0x83 });
                Assert.Single(bench.Check(List(device), false).FailedDevices);
                // None of these jobs restarted the device.
                Assert.Equal(0, test.BusDevice.RestartCount);
            }
        }

        [Fact]
        public void LoadStateTheDeviceRefusesFailsTheDownload()
        {
            using (TestProject test = new TestProject())
            using (Bench bench = new Bench(test))
            {
                ICSDevice device = bench.Device();
                bench.Check(List(device));
                // The simulated device refuses this load event, so the download fails, the state
                // becomes dsError and object 6's property 0x05 is left at 0x03.
                test.BusDevice.RefusedLoadEvent = 2;

                Assert.True(bench.DownloadLatest(List(device)).FailedDevices.Contains(device));
                Assert.Equal(EnumDeviceState.dsError, device.GetDeviceState());
                Assert.Equal(new byte[] { 0x03 }, test.BusDevice.GetProperty(6, 0x05));
            }
        }

        /// <summary>
        /// The order of the list of devices to be commissioned (TDUV.SortDeviceCollection): two devices parked on one
        /// line go by description, and the one without a description comes first from either side.
        /// </summary>
        [Fact]
        public void ParkedDeviceWithoutADescriptionSortsFirstInTheListToBeCommissioned()
        {
            using (TestProject test = new TestProject())
            {
                var foreign = test.Project.DefaultInstallation.AllDevices[(ushort)0x1106];
                // Setting Address to null parks both devices on the line, so the comparison by
                // individual address cannot order them and falls back to the description.
                foreign.Address = test.Updatable.Address = null;
                foreign.Description = null;
                test.Updatable.Description = "Dimmer";
                // Each project device is wrapped through DeviceAdapter into a CSDevice because the
                // comparer works on ICSDevice.
                ICSDevice without = new CSDevice(new DranoTra.Ets.Sdk.Project.DeviceAdapter(foreign));
                ICSDevice with = new CSDevice(new DranoTra.Ets.Sdk.Project.DeviceAdapter(test.Updatable));

                var comparer = new ComparerCSDevice(ComparableDevice.EnumCompareBy.IndividualAddress);
                // Both directions are asserted, so the order holds whichever side the device
                // without a description is on.
                Assert.True(comparer.Compare(without, with) < 0);
                Assert.True(comparer.Compare(with, without) > 0);
            }
        }
    }
}
