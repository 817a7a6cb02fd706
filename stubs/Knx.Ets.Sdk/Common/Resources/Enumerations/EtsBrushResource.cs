// Stands in for the host tool's SDK (Knx.Ets.Common); not the host's code.
namespace Knx.Ets.Common.Resources.Enumerations
{
    /// <summary>
    /// Brushes the host provides. No brush is asked for by name here, so the stand-in lists none.
    /// </summary>
    public enum EtsBrushResource
    {
    }
}
