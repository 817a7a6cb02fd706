/*
 * Gives each test its own project and its own temporary folder; Dispose deletes the folder, so
 * tests create an instance in a using block. The project holds three devices on two lines. Only
 * the first device has both the manufacturer and the hardware type that the default meta file
 * lists, and only it is given a simulated bus device. WriteContainer zips a meta file, release
 * notes and two S-record images under the entry names the meta file refers to. MetaUpdate's
 * parameters let tests build containers that must be rejected.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

using Dratalix.CS.ServiceApp;
using Knx.Ets.Sdk.MasterData;
using Knx.Ets.Sdk.Network;
using Knx.Ets.Sdk.Product;
using Knx.Ets.Sdk.Project;

namespace Zenvidex.CS.ServiceApp.Tests
{
    /// <summary>
    /// A stand-in project as the host hands it to the add-in: area 1, lines 1.1 and 1.2, and three devices:
    /// 1.1.5 of manufacturer 539 with hardware type 0000000A0B01 and a stand-in bus device in the state before an
    /// update (formats.md §4.7), 1.1.6 of another manufacturer, 1.2.7 of manufacturer 539 with a hardware type that
    /// no container names. Update containers are written into a temporary folder.
    /// </summary>
    public sealed class TestProject : IDisposable
    {
        /// <summary>
        /// This id is set as the project's current add-in id and is part of the logger's plugin
        /// name.
        /// </summary>
        public const string sAPP_ID = "M021B-A028A";
        public const string sPLUGIN_NAME = "Zenvidex.CS.ServiceApp_" + sAPP_ID;
        /// <summary>
        /// MetaUpdate's default lists this manufacturer as the hex text 021B.
        /// </summary>
        public const ushort wMANUFACTURER = 0x021B;
        /// <summary>
        /// MetaUpdate's default lists this hardware type as the hex text 0000000A0B01; device 1.2.7
        /// differs from it only in the last byte.
        /// </summary>
        public static readonly byte[] baHW_TYPE = { 0x00, 0x00, 0x00, 0x0A, 0x0B, 0x01 };

        /// <summary>
        /// Written as Update_1.srec, the application image. The error-path tests build broken
        /// images from it by string replacement or by appending records, and expect 48 data bytes
        /// from the unchanged image.
        /// </summary>
        public const string sSREC_APP =
            "S01200005A56585F415050202020010241505061\n" +
            "S31500010000000102030405060708090A0B0C0D0E0F71\n" +
            "S31500010010101112131415161718191A1B1C1D1E1F61\n" +
            "S31500010100A5A5A5A5A5A5A5A5A5A5A5A5A5A5A5A598\n" +
            "S5030003F9\n" +
            "S70500010000F9\n";

        /// <summary>
        /// Written as Update_2.srec, the updater image; the duration test counts it as 16 bytes.
        /// </summary>
        public const string sSREC_UPDATER =
            "S01200005A56585F555044202020010055504453\n" +
            "S11310005A5A5A5A5A5A5A5A5A5A5A5A5A5A5A5A3C\n" +
            "S9031000EC\n";

        /// <summary>
        /// Only EN notes are given. The release-notes test expects these exact entries, including
        /// for a "de" request.
        /// </summary>
        public const string sRELEASE_NOTES =
            "<?xml version=\"1.0\" encoding=\"utf-8\"?><Meta><EN>" +
            "<Changelog><Entry>Fixed bus timing issue</Entry></Changelog>" +
            "<Releasenotes><Entry>Firmware 1.2.0 for test device</Entry></Releasenotes></EN></Meta>";

        public TestProject()
        {
            // The "N" format gives 32 hex digits without dashes, so each instance gets its own
            // folder, even when tests in other collections run in parallel.
            Folder = Path.Combine(Path.GetTempPath(), "zvx-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);

            Project = new Project("Test project");
            // The same id is later used by the data persister, so project data is stored under
            // this add-in.
            Project.Root.CurrentAddinId = sAPP_ID;
            Area area = Project.DefaultInstallation.Areas.Add(1, "Area 1");
            // Lines.Add returns a sequence; its first element is used as the new line.
            Line line1 = System.Linq.Enumerable.First(area.Lines.Add("Line 1"));
            Line line2 = System.Linq.Enumerable.First(area.Lines.Add("Line 2"));

            Manufacturer manufacturer = new Manufacturer(Project.Root, wMANUFACTURER);
            ApplicationProgram app = new ApplicationProgram(Project.Root, manufacturer, new MaskVersion(Project.Root, 0x07B0), 0x0001, 0x10);

            Updatable = Project.DefaultInstallation.AllDevices.Add(line1, 5, "Actuator", wMANUFACTURER, baHW_TYPE, app);
            BusDevice = new SimulatedBusDevice(0x07B0);
            // The simulated device answers with the same manufacturer and hardware type as the
            // project device, so checks that read from the bus match the container.
            BusDevice.SetUpUpdateDevice(wMANUFACTURER, baHW_TYPE, 0x0001, 0x10, 0x0101, 0x0101, 0x0004, 1);
            // Only this device is given a bus device.
            Updatable.BusDevice = BusDevice;

            ApplicationProgram foreignApp = new ApplicationProgram(Project.Root, new Manufacturer(Project.Root, 0x0083), new MaskVersion(Project.Root, 0x07B0), 0x0002, 0x10);
            // Device 1.1.6 shares the hardware type but has another manufacturer, so containers
            // for 021B must not match it.
            Project.DefaultInstallation.AllDevices.Add(line1, 6, "Foreign", 0x0083, baHW_TYPE, foreignApp);
            // Device 1.2.7 has manufacturer 021B, but its last hardware-type byte is 0x02 rather
            // than 0x01, so no default container names it.
            Project.DefaultInstallation.AllDevices.Add(line2, 7, "Other type", wMANUFACTURER, new byte[] { 0, 0, 0, 0x0A, 0x0B, 0x02 }, app);

            Logger = new CSLoggerEts(sPLUGIN_NAME);
        }

        public string Folder { get; }
        public Project Project { get; }
        public Device Updatable { get; }
        public SimulatedBusDevice BusDevice { get; }
        public ILogger Logger { get; }

        /// <summary> The project as the add-in sees it, through the adapter layer. </summary>
        public DranoTra.Ets.Sdk.Project.IProject ProjectAdapter => new DranoTra.Ets.Sdk.Project.ProjectAdapter(Project);

        /// <summary>
        /// Meta_Update.xml of formats.md §2.2 for the given manufacturer(s) and hardware type(s).
        /// </summary>
        public static string MetaUpdate(string _sManufacturers = "<Manufacturer>021B</Manufacturer>", string _sHwTypes = "<HWType>0000000A0B01</HWType>")
        {
            // With the defaults this is a valid meta file. Update_2.srec is the updater with
            // processingorder 1, and Update_1.srec is the application with version 0102, which
            // UpdateDataJobsTests expects as wAPP_VERSION. Tests pass repeated Manufacturer or
            // HWType elements to get containers that must be rejected.
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?><Meta>" +
                "<Manufacturers>" + _sManufacturers + "</Manufacturers>" +
                "<HWTypes hw_version=\"1\">" + _sHwTypes + "</HWTypes><Updatefiles>" +
                "<Updatefile name=\"Update_2.srec\" version=\"0005\" interface-object-index=\"6\" interface-object-type=\"55555\" processingorder=\"1\">" +
                "<SWVersion usage=\"updater\">1.0.5</SWVersion></Updatefile>" +
                "<Updatefile name=\"Update_1.srec\" version=\"0102\" schema-version=\"0001\" interface-object-index=\"5\" interface-object-type=\"55555\" " +
                "category=\"bugfix\" ets-commissioning=\"false\" activation-duration=\"1\" processingorder=\"2\">" +
                "<SWVersion usage=\"application\">1.2.0</SWVersion><SWVersion usage=\"stack\">3.4.1</SWVersion></Updatefile>" +
                "</Updatefiles></Meta>";
        }

        /// <summary>
        /// Writes an update container zip into _sFolder (default: the test folder) and returns its path.
        /// </summary>
        public string WriteContainer(string _sFileName, string _sMetaUpdate = null, string _sAppSRecord = sSREC_APP, string _sFolder = null)
        {
            // A null folder writes into the test folder; the cloud test passes the folder that the
            // HTTP server serves.
            string sPath = Path.Combine(_sFolder ?? Folder, _sFileName);
            using (ZipArchive zip = ZipFile.Open(sPath, ZipArchiveMode.Create))
            {
                // A null meta text means the default MetaUpdate() is used.
                AddEntry(zip, "Meta_Update.xml", _sMetaUpdate ?? MetaUpdate());
                AddEntry(zip, "Releasenotes.xml", sRELEASE_NOTES);
                // These entry names must match the Updatefile names in the meta file.
                AddEntry(zip, "Update_1.srec", _sAppSRecord);
                AddEntry(zip, "Update_2.srec", sSREC_UPDATER);
            }
            return sPath;
        }

        private static void AddEntry(ZipArchive _zip, string _sName, string _sText)
        {
            // UTF8Encoding(false) writes no byte order mark, so each entry starts directly with
            // its text.
            using (StreamWriter writer = new StreamWriter(_zip.CreateEntry(_sName).Open(), new UTF8Encoding(false)))
            {
                writer.Write(_sText);
            }
        }

        public void Dispose()
        {
            // Only IOException is swallowed, so a file still held open does not fail the test;
            // other exceptions still propagate.
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
