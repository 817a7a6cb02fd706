/*
 * Presents the host's initialization context through local interfaces. Project, Resources and
 * HostNotification are wrapped in new adapters on every read. The two XML configuration documents
 * are passed through exactly as the host returns them.
 */
using DranoTra.Ets.Common.Resources;
using Knx.Ets.Sdk.AddIns.AddInViews;
using DranoTra.Ets.Sdk.Project;
using System.Xml;
using Knx.Ets.Sdk.AddIns.AddInViews.EventArguments;

namespace DranoTra.Ets.Sdk.AddIns.AddInViews
{
    /// <summary>
    /// Wraps the host's initialization context so add-in code sees the Dratalix interfaces instead
    /// of the host's types.
    /// </summary>
    public class InitializationContextAdapter : IInitializationContext
    {
        /// <summary>
        /// Every property reads from this field, so it must be non-null before any member is used.
        /// </summary>
        private global::Knx.Ets.Sdk.AddIns.AddInViews.IInitializationContext m_initializationContext;

        public InitializationContextAdapter(global::Knx.Ets.Sdk.AddIns.AddInViews.IInitializationContext _initializationContext)
        {
            m_initializationContext = _initializationContext;
        }

        /// <summary>
        /// Gives callers the unwrapped host context when they need the host types directly.
        /// </summary>
        public global::Knx.Ets.Sdk.AddIns.AddInViews.IInitializationContext RawObject
        {
            get
            {
                return m_initializationContext;
            }
        }

        #region IInitializationContext Members

        public DranoTra.Ets.Sdk.Project.IProject Project
        {
            // Each read builds a new ProjectAdapter, so two reads yield different wrapper objects
            // and reference equality between them does not hold.
            get { return new ProjectAdapter(m_initializationContext.Project); }
        }

        public DranoTra.Ets.Common.Resources.IEtsResources Resources
        {
            get { return new EtsResourcesAdapter(m_initializationContext.Resources); }
        }

        public XmlDocument Configuration
        {
            get { return m_initializationContext.Configuration; }
        }

        public XmlDocument UserConfiguration
        {
            get { return m_initializationContext.UserConfiguration; }
        }

        public IHostNotification HostNotification
        {
            get { return new HostNotificationAdapter(m_initializationContext.HostNotification); }
        }

        #endregion


    }
}
