namespace DranoTra.Ets.Sdk.Project
{
    using System.Collections.Generic;

    /// <summary>
    /// Parameter instances of a device.
    /// </summary>
    public interface IParameterInstanceRefCollection : IDomCollection, IEnumerable<IParameterInstanceRef>
    {
    }
}
