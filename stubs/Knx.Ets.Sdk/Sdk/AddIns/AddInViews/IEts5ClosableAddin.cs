// Stands in for the host tool's SDK (Knx.Ets.Sdk); not the host's code.
using System.Collections.Generic;
using System.Windows;
using System.Xml;

namespace Knx.Ets.Sdk.AddIns.AddInViews
{
    /// <summary>
    /// An add-in with its own panel that the host can ask before closing.
    /// </summary>
    public interface IEts5ClosableAddin
    {
        XmlDocument Configuration { get; }
        XmlDocument UserConfiguration { get; }
        void Initialize(IInitializationContext initializationContext);
        FrameworkElement GetAddInUI();
        FrameworkElement GetSidebarControl(IEnumerable<object> selectedObjects);
        FrameworkElement GetSidebarProperties(IEnumerable<object> selectedObjects);
        void Ets4SelectionChanged(IEnumerable<DomObject> selectedObjects);
        void ToolbarItemClick(string itemIdentifier);
        bool OnPanelClosing();
        void OnProjectClosing(global::Knx.Ets.Sdk.Project.Project closingProject, bool changesSinceProjectOpened);
        void OnProjectOpened(global::Knx.Ets.Sdk.Project.Project openedProject);
        bool ShowConfigurationDialog(XmlDocument configuration, XmlDocument userConfiguration);
    }
}
