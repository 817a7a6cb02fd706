// Stands in for the host tool's SDK (Knx.Ets.Common); not the host's code.
using System.Windows.Media;
using Knx.Ets.Common.Resources.Enumerations;

namespace Knx.Ets.Common.Resources
{
    /// <summary>
    /// The host's images and brushes.
    /// </summary>
    public interface IEtsResources
    {
        Brush GetBrush(EtsBrushResource brushResource);
        ImageSource GetImage(EtsImageResource imageResource);
    }
}
