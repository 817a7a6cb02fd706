// Stands in for the host tool's SDK (Knx.Ets.Common); not the host's code.
using System.Windows.Media;
using Knx.Ets.Common.Resources.Enumerations;

namespace Knx.Ets.Common.Resources
{
    /// <summary>
    /// The stand-in has no image or brush files: every lookup answers null, which the views tolerate.
    /// It holds no WPF field, so it loads where WPF does not.
    /// </summary>
    public class EtsResources : IEtsResources
    {
        public Brush GetBrush(EtsBrushResource brushResource) { return null; }
        public ImageSource GetImage(EtsImageResource imageResource) { return null; }
    }
}
