/*
 * Wraps the host's resource provider behind the local IEtsResources interface and forwards each
 * brush and image lookup unchanged to the wrapped object.
 */
using System.Windows.Media;
using Knx.Ets.Common.Resources.Enumerations;
using IEtsResourcesAddIns = Knx.Ets.Common.Resources.IEtsResources;

namespace DranoTra.Ets.Common.Resources
{
    public class EtsResourcesAdapter : IEtsResources
    {
        /// <summary>
        /// This is set once by the constructor without a null check, so a null argument only
        /// surfaces when a lookup is called.
        /// </summary>
        private IEtsResourcesAddIns m_etsResources;

        public EtsResourcesAdapter(IEtsResourcesAddIns _etsResources)
        {
            m_etsResources = _etsResources;
        }

        /// <summary>
        /// Hands back the wrapped host object for callers that need the host type itself.
        /// </summary>
        public IEtsResourcesAddIns RawObject
        {
            get
            {
                return m_etsResources;
            }
        }

        #region IEtsResources Members

        public Brush GetBrush(EtsBrushResource brushResource)
        {
            return m_etsResources.GetBrush(brushResource);
        }

        public ImageSource GetImage(EtsImageResource imageResource)
        {
            return m_etsResources.GetImage(imageResource);
        }

        #endregion

    }
}
