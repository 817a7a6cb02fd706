/*
 * Presents an SDK parameter instance reference through IParameterInstanceRef. Value reads and
 * writes go straight to the wrapped object, the other properties are read-only forwards, and the
 * parent device and parameter reference come back as a new DeviceAdapter and ParameterRefAdapter
 * on each read.
 */
using DranoTra.Ets.Sdk.Product;
using Knx.Ets.Sdk.Project;
namespace DranoTra.Ets.Sdk.Project
{
    public class ParameterInstanceRefAdapter : ProjectRelatedObjectWithPuidAdapter, IParameterInstanceRef
    {
        private ParameterInstanceRef m_parameterInstanceRef;
        public ParameterInstanceRefAdapter(ParameterInstanceRef _parameterInstanceRef) : base(_parameterInstanceRef) { m_parameterInstanceRef = _parameterInstanceRef; }
        public IDevice Parent { get { return new DeviceAdapter(m_parameterInstanceRef.Parent); } }
        /// <summary>
        /// Value is typed object, so the adapter does no conversion or validation, and whatever the
        /// SDK accepts or rejects applies.
        /// </summary>
        public object Value { get { return m_parameterInstanceRef.Value; } set { m_parameterInstanceRef.Value = value; } }
        public IParameterRef ParameterRef { get { return new ParameterRefAdapter(m_parameterInstanceRef.ParameterRef); } }
        public string UniqueId { get { return m_parameterInstanceRef.UniqueId; } }
        public string Name { get { return m_parameterInstanceRef.Name; } }
        public bool IsActive { get { return m_parameterInstanceRef.IsActive; } }
        public bool IsDefault { get { return m_parameterInstanceRef.IsDefault; } }
    }
}
