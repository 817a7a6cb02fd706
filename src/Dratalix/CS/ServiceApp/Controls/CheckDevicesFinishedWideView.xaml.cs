/*
 * Shows the end state of a device check in the wide layout. UpdateView maps an EnumFinishedState
 * to an image resource key and a localized hint, and SetFinishedState swaps the displayed image
 * and hint text. The close button is enabled during construction. On its first click it disables
 * itself and then raises BtnCloseClick with the original routed event args, so the host decides
 * what closing means. The button stays disabled until the host calls EnableBtnClose again.
 */
using DranoTra.Ets.Sdk.Project;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Dratalix.CS.ServiceApp.Controls
{
    public partial class CheckDevicesFinishedWideView : UserControl
    {
        public event EventHandler<RoutedEventArgs> BtnCloseClick;

        public CheckDevicesFinishedWideView()
        {
            InitializeComponent();

            // InitControls has to run after InitializeComponent, because btnClose exists only once
            // the XAML has been loaded.
            InitControls();
        }

        public void Init()
        {
        }

        /// <summary>
        /// Controls dieses CheckDeviceStepView initialisieren.
        /// Initalisierung, die bereits auf Controls zugreift
        /// (Events setzen, Controls mit Inhalt füllen).
        /// </summary>
        private void InitControls()
        {
            EnableBtnClose(true);

            btnClose.Click += OnBtnClose_Click;
        }

        public void EnableBtnClose(bool _fEnabled)
        {
            btnClose.IsEnabled = _fEnabled;
        }

        public Border GetView()
        {
            return bdrCheckDevicesFinishedWideView;
        }

        /// <summary>
        /// Diese View verstecken.
        /// </summary>
        public void Hide()
        {
            this.GetView().Visibility = Visibility.Collapsed;
        }

        public void SetHintText(string _sHintText)
        {
            tbHintCheckDevicesFinished.Text = _sHintText;
        }

        /// <summary>
        /// Statusanzeige (Bild, Hinweis) setzen.
        /// </summary>
        private void SetFinishedState( string _sImageResourceState, string _sHintState)
        {
            // Bild ersetzen
            if (!string.IsNullOrEmpty(_sImageResourceState))
            {
                // Viewbox holen
                Viewbox viewboxResource = this.FindResource(_sImageResourceState) as Viewbox;

                // FindResource throws when the key cannot be found, so this null check only
                // catches a resource that is not a Viewbox; in that case the previous image stays.
                if (viewboxResource != null)
                {
                    // Bild in dieser Anzeige ersetzen
                    ccImageState.Content = viewboxResource;
                }
            }

            // Hinweis ersetzen
            if (_sHintState != null)
            {
                this.SetHintText(_sHintState);
            }
        }

        /// <summary>
        /// Ansicht updaten.
        /// </summary>
        public void UpdateView( EnumFinishedState _eFinishedState)
        {
            // Any value other than OK or Error matches no case and leaves both the image and the
            // hint unchanged.
            switch (_eFinishedState)
            {
                case EnumFinishedState.OK:
                    SetFinishedState("ImgOK", Properties.Resources.sLbHintCheckDevicesFinishedOk);
                    break;

                case EnumFinishedState.Error:
                    SetFinishedState("ImgFehler", Properties.Resources.sLbHintCheckDevicesFinishedError);
                    break;
            }
        }

        /// <summary>
        /// Event: Btn Close wurde geklickt.
        /// </summary>
        private void OnBtnClose_Click(object sender, RoutedEventArgs e)
        {
            // Disabling the button before raising the event keeps a second click from firing
            // BtnCloseClick again while the host handles the first.
            this.btnClose.IsEnabled = false;

            this.FireEventBtnCloseClick(e);
        }

        private void FireEventBtnCloseClick(RoutedEventArgs _eventArgs)
        {
            this.BtnCloseClick?.Invoke(this, _eventArgs);
        }
    }
}
