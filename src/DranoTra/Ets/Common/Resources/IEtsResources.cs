using System.Windows.Media;
using Knx.Ets.Common.Resources.Enumerations;

namespace DranoTra.Ets.Common.Resources
{
    /// <summary>
    /// Brushes and images of the host.
    /// </summary>
    public interface IEtsResources
    {
        Brush GetBrush(EtsBrushResource brushResource);

        ImageSource GetImage(EtsImageResource imageResource);
    }
}
