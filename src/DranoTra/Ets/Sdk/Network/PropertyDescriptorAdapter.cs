/*
 * Presents a property descriptor through IPropertyDescriptor. Both constructors build a new SDK
 * PropertyDescriptor from five values. So wrapping an existing SDK descriptor copies its fields
 * instead of keeping the passed instance, and RawObject returns a different object from the one
 * supplied.
 */
using Knx.Ets.Common.Types.Enumerations;
using Knx.Ets.Sdk.Network;
using PropertyDescriptor = Knx.Ets.Sdk.Network.PropertyDescriptor;

namespace DranoTra.Ets.Sdk.Network
{
    public class PropertyDescriptorAdapter : IPropertyDescriptor
    {
        private PropertyDescriptor m_propertyDescriptor;
        public PropertyDescriptorAdapter(byte propertyId, PropType propertyType, ushort maxElements, byte access, bool writable) { m_propertyDescriptor = new PropertyDescriptor(propertyId, propertyType, maxElements, access, writable); }
        /// <summary>
        /// Reads all five values from the given descriptor before chaining, so a null argument
        /// throws NullReferenceException here.
        /// </summary>
        public PropertyDescriptorAdapter(PropertyDescriptor propertyDescriptor) : this(propertyDescriptor.PropertyId, propertyDescriptor.PropertyType, propertyDescriptor.MaxElements, propertyDescriptor.Access, propertyDescriptor.Writable) { }
        public PropertyDescriptor RawObject { get { return m_propertyDescriptor; } }
        public byte PropertyId { get { return m_propertyDescriptor.PropertyId; } }
        public PropType PropertyType { get { return m_propertyDescriptor.PropertyType; } }
        public ushort MaxElements { get { return m_propertyDescriptor.MaxElements; } }
        public byte Access { get { return m_propertyDescriptor.Access; } }
        public bool Writable { get { return m_propertyDescriptor.Writable; } }
    }
}
