// Stands in for the host tool's SDK (Knx.Ets.Sdk); not the host's code.
using System.Collections.Generic;
using Knx.Ets.Sdk.Product;

namespace Knx.Ets.Sdk.Project
{
    /// <summary>
    /// The parameter values of a device.
    /// </summary>
    public class ParameterInstanceRefCollection : DomCollection
    {
        internal ParameterInstanceRefCollection(Device _parent)
            : base(_parent.Root)
        {
            Parent = _parent;
        }

        internal Device Parent { get; }

        internal ParameterInstanceRef Add(ParameterRef _parameterRef, string _sName, object _value)
        {
            ParameterInstanceRef u_parameterInstanceRef = new ParameterInstanceRef(Parent, _parameterRef, _sName, _value);
            AddItem(u_parameterInstanceRef);
            return u_parameterInstanceRef;
        }

        public new IEnumerator<ParameterInstanceRef> GetEnumerator() { return Items<ParameterInstanceRef>().GetEnumerator(); }
    }
}
