/*
 * Presents an SDK device collection as IDeviceCollection. It wraps each device in a new
 * DeviceAdapter on lookup and enumeration, and unwraps adapters again for deletion. RawObject
 * exposes the SDK collection, which BuildingPartAdapter reads when linking or unlinking several
 * devices at once.
 */
namespace DranoTra.Ets.Sdk.Project
{
    using System.Collections.Generic;

    using global::Knx.Ets.Sdk.Project;
    using System.Collections;

    

    public class DeviceCollectionAdapter : DomCollectionAdapter, IDeviceCollection, IEnumerable<IDevice>, IEnumerable
    {
        private global::Knx.Ets.Sdk.Project.DeviceCollection m_deviceCollection;
        
        public DeviceCollectionAdapter(global::Knx.Ets.Sdk.Project.DeviceCollection _deviceCollection) : base(_deviceCollection)
        {
            this.m_deviceCollection = _deviceCollection;
        }

        public global::Knx.Ets.Sdk.Project.DeviceCollection RawObject
        {
            get
            {
                return this.m_deviceCollection;
            }
        }

        public IDevice this[int index]
        {
            get
            {
                return new DeviceAdapter(this.m_deviceCollection[index]);
            }
        }

        /// <summary>
        /// devices[5] uses the int indexer for position 5, while devices[(ushort)5] uses this one
        /// and looks up by individual address.
        /// </summary>
        public IDevice this[ushort individualAddress]
        {
            get
            {
                return new DeviceAdapter(this.m_deviceCollection[individualAddress]);
            }
        }

        public IInstallation Parent
        {
            get
            {
                return new InstallationAdapter(this.m_deviceCollection.Parent);
            }
        }

        public void Delete(IDevice device)
        {
            // Needs a DeviceAdapter; any other IDevice fails the cast.
            global::Knx.Ets.Sdk.Project.Device rawDevice = ((DeviceAdapter)(device)).RawObject;
            this.m_deviceCollection.Delete(rawDevice);
        }

        public void Delete(IEnumerable<IDevice> devices)
        {
            // Takes a snapshot first. If devices is this collection, its lazy enumerator reads the
            // SDK collection, and the copy keeps the loop from reading a collection that Delete is
            // shrinking. Each element then goes through the single-device Delete and its cast.
            foreach (IDevice device in new List<IDevice>(devices))
            {
                this.Delete(device);
            }
        }

        public IEnumerator<IDevice> GetEnumerator()
        {
            IEnumerator<global::Knx.Ets.Sdk.Project.Device> enumerator = this.m_deviceCollection.GetEnumerator();
            while (enumerator.MoveNext())
            {
                global::Knx.Ets.Sdk.Project.Device currentObject = enumerator.Current;
                yield return new DeviceAdapter(currentObject);
            }
        }
    
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.m_deviceCollection.GetEnumerator();
        }
    }
}
