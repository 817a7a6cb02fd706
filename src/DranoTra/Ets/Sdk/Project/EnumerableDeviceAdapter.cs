/*
 * Wraps any sequence of SDK devices as a sequence of IDevice, creating a DeviceAdapter for each
 * element as the caller iterates. It has no base adapter and no collection features, and RawObject
 * returns the sequence exactly as it was given to the constructor. Because it is not a
 * DeviceCollectionAdapter, BuildingPartAdapter's Link and Unlink do not accept it.
 */
namespace DranoTra.Ets.Sdk.Project
{
    using global::Knx.Ets.Sdk.Project;
    using global::System.Collections;
    using global::System.Collections.Generic;

    public class EnumerableDeviceAdapter : IEnumerable<IDevice>, IEnumerable
    {
        private System.Collections.Generic.IEnumerable<global::Knx.Ets.Sdk.Project.Device> m_devices;
        
        public EnumerableDeviceAdapter(System.Collections.Generic.IEnumerable<global::Knx.Ets.Sdk.Project.Device> _devices)
        {
            this.m_devices = _devices;
        }

        public System.Collections.Generic.IEnumerable<global::Knx.Ets.Sdk.Project.Device> RawObject
        {
            get
            {
                return this.m_devices;
            }
        }

        public IEnumerator<IDevice> GetEnumerator()
        {
            // Each call starts a new enumeration of the stored sequence and wraps elements one by
            // one as they are reached.
            IEnumerator<global::Knx.Ets.Sdk.Project.Device> enumerator = this.m_devices.GetEnumerator();
            while (enumerator.MoveNext())
            {
                global::Knx.Ets.Sdk.Project.Device currentObject = enumerator.Current;
                yield return new DeviceAdapter(currentObject);
            }
        }
    
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.m_devices.GetEnumerator();
        }
    }
}
