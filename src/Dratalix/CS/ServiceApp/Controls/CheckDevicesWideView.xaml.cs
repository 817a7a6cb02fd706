/*
 * Wide screen that offers three choices: return to the welcome view, check devices now, or check
 * them later. All three buttons share one click handler. That handler maps the clicked button to a
 * CheckDevicesWideViewAction and raises CheckDevicesWideViewActionExecuted with it, so the host
 * handles all navigation from a single event. Init stores a logger and a project passed in by the
 * host.
 */
using Dratalix.CS.ServiceApp.Events;
using DranoTra.Ets.Sdk.Project;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Dratalix.CS.ServiceApp.Controls
{
    public partial class CheckDevicesWideView : UserControl
    {
        /// <summary>
        /// Assigned only in Init; both fields stay null until the host calls it.
        /// </summary>
        private ILogger m_log;
        private IProject m_project;

        public event EventHandler<CheckDevicesWideViewActionExecutedEventArgs> CheckDevicesWideViewActionExecuted;

        public CheckDevicesWideView()
        {
            InitializeComponent();

            InitControls();
        }

        public void Init(ILogger _log, IProject _project)
        {
            m_log = _log;
            m_project = _project;
        }

        /// <summary>
        /// Controls dieses CheckDeviceStepView initialisieren.
        /// Initalisierung, die bereits auf Controls zugreift
        /// (Events setzen, Controls mit Inhalt füllen).
        /// </summary>
        private void InitControls()
        {
            btnBackToWelcomeView.Click +=CheckDevicesWideViewBtn_Click;
            btnCheckDevicesNow.Click += CheckDevicesWideViewBtn_Click;
            btnCheckDevicesLater.Click += CheckDevicesWideViewBtn_Click;
        }

        /// <summary>
        /// Event: Btn wurde geklickt.
        /// </summary>
        private void CheckDevicesWideViewBtn_Click(object sender, RoutedEventArgs e)
        {
            // Aktion erkennen
            Button btn = sender as Button;
            // CheckDevicesLater is the fallback. If the sender is not one of the three buttons, or
            // is not a Button at all so the as-cast yields null, the event is still raised with
            // this action.
            CheckDevicesWideViewAction eAction = CheckDevicesWideViewAction.CheckDevicesLater;

            if (btn == btnBackToWelcomeView)
            {
                eAction = CheckDevicesWideViewAction.ShowWelcomeView;
            }
            else if (btn == btnCheckDevicesNow)
            {
                eAction = CheckDevicesWideViewAction.CheckDevicesNow;
            }
            else if (btn == btnCheckDevicesLater)
            {
                eAction = CheckDevicesWideViewAction.CheckDevicesLater;
            }

            // The event fires on every click, and no button is disabled here; the host uses
            // EnableBtnCheckDevicesNow and EnableBtnCheckDevicesLater to prevent repeated actions.
            FireEventCheckDevicesWideViewActionExecuted(eAction);
        }

        public void EnableBtnCheckDevicesNow(bool _fEnabled)
        {
            btnCheckDevicesNow.IsEnabled = _fEnabled;
        }

        public void EnableBtnCheckDevicesLater(bool _fEnabled)
        {
            btnCheckDevicesLater.IsEnabled = _fEnabled;
        }

        public Border GetView()
        {
            return bdrCheckDevicesWideView;
        }

        /// <summary>
        /// Diese View verstecken.
        /// </summary>
        public void Hide()
        {
            this.GetView().Visibility = Visibility.Collapsed;
        }

        public void UpdateView()
        {

        }

        private void FireEventCheckDevicesWideViewActionExecuted(CheckDevicesWideViewAction _eAction)
        {
            // A new args object is created per click and carries only the chosen action.
            var eventArgs = new CheckDevicesWideViewActionExecutedEventArgs(_eAction);

            CheckDevicesWideViewActionExecuted?.Invoke(this, eventArgs);
        }
    }
}
