// Stands in for the host tool's SDK (Knx.Ets.Sdk); not the host's code.
using System.Globalization;
using Knx.Ets.Sdk.Network;
using ProjectDevice = Knx.Ets.Sdk.Project.Device;
using ProjectLine = Knx.Ets.Sdk.Project.Line;

namespace Knx.Ets.Sdk
{
    /// <summary>
    /// Root of the object model of one open project: languages, the local bus interface and the factories
    /// for device and network management.
    /// </summary>
    public class Root : DomObject
    {
        internal Root()
            : base(null)
        {
            PresentationLanguage = CultureInfo.GetCultureInfo("en-US");
            ProductLanguage = CultureInfo.GetCultureInfo("en-US");
            LocalGatewayConfiguration = new LocalGatewayConfiguration();
        }

        public CultureInfo PresentationLanguage { get; }
        public CultureInfo ProductLanguage { get; }

        /// <summary>
        /// The bus interface the stand-in "connects" through (its address and APDU length).
        /// </summary>
        public LocalGatewayConfiguration LocalGatewayConfiguration { get; }

        /// <summary>
        /// Setup: the add-in id stamped on AddinData entries added from now on (the host knows its caller).
        /// </summary>
        public string CurrentAddinId { get; set; }

        /// <summary>
        /// A connection to the stand-in bus device attached to _device (Device.BusDevice).
        /// </summary>
        public DeviceManagement CreateDeviceManagement(ProjectDevice device, bool connectionless = false)
        {
            return new DeviceManagement(device);
        }

        /// <summary>
        /// Network management over the local interface; the line may be null.
        /// </summary>
        public NetworkManagement CreateNetworkManagement(ProjectLine line) { return new NetworkManagement(LocalGatewayConfiguration); }

        /// <summary>
        /// Unloads the device: a full unload clears all five loaded flags, otherwise the individual address and
        /// medium configuration stay loaded. Answers whether the unload was started.
        /// </summary>
        public bool StartUnload(ProjectDevice device, bool fullUnload)
        {
            device.ApplicationProgramLoaded = false;
            device.ParametersLoaded = false;
            device.CommunicationPartLoaded = false;
            if (fullUnload)
            {
                device.IndividualAddressLoaded = false;
                device.MediumConfigLoaded = false;
            }
            return true;
        }
    }
}
