// Stands in for the host tool's SDK (Knx.Ets.Sdk); not the host's code.
using Knx.Ets.Sdk.Product;

namespace Knx.Ets.Sdk.Project
{
    /// <summary>
    /// The value a device gives one parameter of its product data.
    /// </summary>
    public class ParameterInstanceRef : ProjectRelatedObjectWithPuid
    {
        internal ParameterInstanceRef(Device _parent, ParameterRef _parameterRef, string _sName, object _value)
            : base(_parent.ParentProject)
        {
            Parent = _parent;
            ParameterRef = _parameterRef;
            Name = _sName;
            Value = _value;
            IsActive = true;
        }

        public Device Parent { get; }
        public ParameterRef ParameterRef { get; }

        /// <summary>
        /// For enumerated parameters a boxed uint.
        /// </summary>
        public object Value { get; set; }
        public string UniqueId { get; }
        public string Name { get; }
        public bool IsActive { get; }
        public bool IsDefault { get; }
    }
}
