/*
 * Runs the test project through the adapter interfaces the add-in sees. It walks the installation,
 * area, lines and devices, finds a device by individual address, stores and reads back an add-in
 * data entry, then reads a property and writes memory over a device management connection. The
 * write is checked on the test project's bus device directly, outside the adapter, so the
 * assertion shows the adapter call reached that device.
 */
using System.Linq;
using System.Text;

using DranoTra.Ets.Sdk.Network;
using DranoTra.Ets.Sdk.Project;
using Knx.Ets.Common.Types.Enumerations;
using Knx.Ets.Sdk.Network;
using Xunit;

namespace Zenvidex.CS.ServiceApp.Tests
{
    /// <summary>
    /// The stand-in project walked through the adapter layer as the add-in calls it.
    /// </summary>
    public class AdapterLayerTests
    {
        [Fact]
        public void ProjectAddinDataAndBusAccessGoThroughTheAdapters()
        {
            using (TestProject test = new TestProject())
            {
                IProject project = test.ProjectAdapter;

                IArea area = project.DefaultInstallation.Areas.Cast<IArea>().Single();
                Assert.Equal(new[] { "1.1", "1.2" }, area.Lines.Cast<ILine>().Select(l => l.AddressString).ToArray());
                Assert.Equal(new[] { "1.1.5", "1.1.6" }, area.Lines.Cast<ILine>().First().Devices.Cast<IDevice>().Select(d => d.IndividualAddressString).ToArray());
                // 0x1105 is the individual address 1.1.5: area and line sit in the two nibbles of
                // the high byte, and device 5 is the low byte.
                IDevice device = project.DefaultInstallation.AllDevices[(ushort)0x1105];
                Assert.Equal(test.Updatable.Id, device.Id);
                Assert.Equal(TestProject.wMANUFACTURER, device.Hardware2Program.ApplicationProgram.Manufacturer.KnxManufacturerId);

                project.AddinData.Add("Entry", Encoding.UTF8.GetBytes("data"));
                IAddinData entry = project.AddinData.Cast<IAddinData>().Single(d => d.Name == "Entry");
                Assert.Equal(TestProject.sAPP_ID, entry.AddinId);
                Assert.Equal("data", Encoding.UTF8.GetString(project.AddinData["Entry"].Data));

                using (IDeviceManagement management = project.Root.CreateDeviceManagement(device, false))
                {
                    management.Connect();
                    Assert.Equal(new byte[] { 0x02, 0x1B }, management.ReadProperty(0, 0x0C, PropType.PDT_UNSIGNED_INT, 1, 1, 2));
                    management.WriteMemory(ResourceAddressSpace.Entity, 0x4000, new byte[] { 1, 2, 3 }, new byte[] { 0xFF, 0xFF, 0xFF }, WriteOptions.NoVerify);
                    management.Disconnect();
                }
                // The fourth byte lies past the three written and reads 0xFF, so the write covered
                // exactly three bytes.
                Assert.Equal(new byte[] { 1, 2, 3, 0xFF }, test.BusDevice.ReadMemory(0x4000, 4));
            }
        }
    }
}
