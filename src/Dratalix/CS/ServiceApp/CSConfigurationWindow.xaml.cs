/*
 * Runs a modal WPF dialog that edits a private copy of the caller's configuration parameters and
 * copies the values back only when OK is clicked. The constructor clones the parameters, loads the
 * proxy values into the controls, and only then attaches handlers. Text edits are validated on
 * every change, colouring the box and refreshing the OK button. A valid value is written into the
 * copy only when its box loses focus or the proxy checkbox turns on. OK stays disabled while the
 * proxy is in use and its host or port fails validation, and Cancel leaves the original untouched.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Dratalix.CS.ServiceApp.Properties;
using System.Windows.Media;


namespace Dratalix.CS.ServiceApp
{
    /// <summary>
    /// Configuration form for the CSAddInHost.<br/>
    /// It is performed as ModalDialog and returns the DialogResult.
    /// </summary>
    public partial class CSConfigurationWindow
    {
        /// <summary>
        /// The parameters being edited.
        /// </summary>
        public IConfigParameters ConfigParameters
        {
            // Returns the working copy, not the caller's object, so it holds unconfirmed edits,
            // including ones that Cancel later discards.
            get
            {
                return m_tempConfigParameters;
            }
        }

        /// <summary>
        /// White marks a box whose text passed its last check and light coral one that failed;
        /// every check resets the box to white first, so a corrected box loses its red.
        /// </summary>
        private readonly Brush brBACKGROUND_VALID = new SolidColorBrush(Colors.White);
        private readonly Brush brBACKGROUND_INVALID = new SolidColorBrush(Colors.LightCoral);
        /// <summary>
        /// The caller's original parameters, updated on OK.
        /// </summary>
        private IConfigParameters m_origConfigParameters;

        /// <summary>
        /// Private member corresponding to <see cref="ConfigParameters"/>.
        /// </summary>
        private IConfigParameters m_tempConfigParameters;

        /// <summary>
        /// Constructor CSConfigurationWindow.
        /// </summary>
        /// <param name="_configParameters">The config parameters instance, which is modified on OK.</param>
        public CSConfigurationWindow(IConfigParameters _configParameters)
        {
            // InitializeComponent creates the XAML controls that every later step uses. The
            // argument is then cast to CSConfigParameters for the copy constructor, so passing any
            // other IConfigParameters implementation makes this constructor throw
            // InvalidCastException.
            InitializeComponent();

            // titlebar
            SetTitle();

            // users original editing object
            m_origConfigParameters = _configParameters;

            // internal editing object
            m_tempConfigParameters = new CSConfigParameters((CSConfigParameters)_configParameters);

            // some initializations
            DisableDebugControls();
            // The debug controls start disabled and hidden; nothing in the constructor makes them
            // visible or editable.
            ShowDebugControls(false);

            // separate updating
            cbxUseProxy.IsChecked = m_tempConfigParameters.UseProxy.Value;
            // Each control gets its value before its handlers are attached, so setting IsChecked
            // or Text here raises Checked or TextChanged with no handler listening and writes
            // nothing back to the copy.
            cbxUseProxy.Checked += OnCbxUseProxy_Checked;
            cbxUseProxy.Unchecked += OnCbxUseProxy_Unchecked;
            tbProxyHost.Text = m_tempConfigParameters.ProxyHost.Value;
            tbProxyHost.TextChanged += OnTbProxyHost_TextChanged;          
            tbProxyHost.LostFocus += OnTbProxyHost_LostFocus;
            // The port is shown as its plain decimal number, e.g. a stored 8080 becomes the text
            // "8080".
            tbProxyPort.Text = Convert.ToString(m_tempConfigParameters.ProxyPort.Value);
            // PreviewKeyDown filters keys before the box handles them, TextChanged validates while
            // typing, and LostFocus stores a valid value into the copy.
            tbProxyPort.PreviewKeyDown += OnTbProxyPort_PreviewKeyDown;
            tbProxyPort.TextChanged += OnTbProxyPort_TextChanged;                      
            tbProxyPort.LostFocus += OnTbProxyPort_LostFocus;
            // enable and stress them
            EnableAndCheckProxyParameters(IsUseProxyChecked());

            // buttons
            btnOK.Click += OnBtnOK_Click;
            btnCancel.Click += OnBtnCancel_Click;

            // check configuration
            EnableButtonOk();
        }

        private void SetTitle()
        { 
            // Fills the resource format string with a fixed application name to build the window
            // title.
            this.Title = string.Format(Dratalix.CS.ServiceApp.Properties.Resources.sFormatHeaderConfigWindow, "Zenvidex Service App"); 
        }

        private void InitDebugControls()
        {
            // Loads the two debug-only values from the working copy into their controls.
            cbxTolerantDeviceDownload.IsChecked = m_tempConfigParameters.TolerantDeviceDownload.Value;
            tbCloudUpdateUrl.Text = m_tempConfigParameters.CloudUpdateUrl.Value;
        }

        private void EnableDebugControls()
        {
            // Enables the debug controls and subscribes their handlers. The checkbox then writes
            // to the copy on every click, while the URL box validates while typing and stores on
            // focus loss.
            cbxTolerantDeviceDownload.IsEnabled = true;
            cbxTolerantDeviceDownload.Checked += OnCbxTolerantDeviceDownload_Checked;            
            cbxTolerantDeviceDownload.Unchecked += OnCbxTolerantDeviceDownload_Unchecked;

            tbCloudUpdateUrl.IsEnabled = true;
            tbCloudUpdateUrl.TextChanged += OnTbCloudUpdateUrl_TextChanged;
            tbCloudUpdateUrl.LostFocus += OnTbCloudUpdateUrl_LostFocus;
        }

        private void DisableDebugControls()
        {
            // Removing a handler with -= that was never attached is a no-op in C#, so this works
            // in the constructor before EnableDebugControls has ever run.
            cbxTolerantDeviceDownload.IsEnabled = false;
            cbxTolerantDeviceDownload.Checked -= OnCbxTolerantDeviceDownload_Checked;            
            cbxTolerantDeviceDownload.Unchecked += OnCbxTolerantDeviceDownload_Unchecked;

            tbCloudUpdateUrl.IsEnabled = false;
            tbCloudUpdateUrl.TextChanged -= OnTbCloudUpdateUrl_TextChanged;
            tbCloudUpdateUrl.LostFocus -= OnTbCloudUpdateUrl_LostFocus;
        }

        private void ShowDebugControls(bool _fIsVisible)
        {
            // Hidden rather than Collapsed keeps the controls' layout space reserved, so the
            // dialog does not reflow when they are shown.
            if (_fIsVisible)
            {
                lbTolerantDeviceDownload.Visibility = Visibility.Visible;
                cbxTolerantDeviceDownload.Visibility = Visibility.Visible;
                lbCloudUpdateUrl.Visibility = Visibility.Visible;
                tbCloudUpdateUrl.Visibility = Visibility.Visible;
            }
            else
            {
                lbTolerantDeviceDownload.Visibility = Visibility.Hidden;
                cbxTolerantDeviceDownload.Visibility = Visibility.Hidden;
                lbCloudUpdateUrl.Visibility = Visibility.Hidden;
                tbCloudUpdateUrl.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Sets the IsEnabled-state of the OK-Button.
        /// </summary>
        private void EnableButtonOk()
        {
            // Re-run on construction and after proxy and debug edits, so OK tracks the latest
            // validation result.
            btnOK.IsEnabled = IsValidConfiguration();
        }

        /// <summary>
        /// Checks the actual config.
        /// </summary>
        /// <returns>True if valid, else False.</returns>
        private bool IsValidConfiguration()
        {
            // fIsValid starts true and only the proxy check can clear it, so the result equals
            // IsValidProxyConfiguration(); the cloud URL does not take part.
            bool fIsValid = true;

            if (!fIsValid || !IsValidProxyConfiguration())
            {
                fIsValid = false;
            }
            
            return fIsValid;
        }

        private bool IsValidProxyConfiguration()
        {
            bool fIsValid = true;

            // With the proxy off, host and port text are not examined and the configuration counts
            // as valid whatever they hold. Both checks run even when the host fails, so each box
            // gets its own colour. Neither check stores anything, because both leave
            // _fSetValueIfValid false.
            if (IsUseProxyChecked())
            {                
                if (!CheckTextBoxProxyHost(tbProxyHost))
                {
                    fIsValid = false;
                }
                if (!CheckTextBoxProxyPort(tbProxyPort))
                {
                    fIsValid = false;
                }
            }

            return fIsValid;
        }
        #region UseProxy
        private bool IsUseProxyChecked()
        {
            // IsChecked is a nullable bool; the indeterminate state (null) counts as unchecked.
            return cbxUseProxy.IsChecked ?? false;
        }
        #endregion
        #region TolerantDeviceDownload

        private void OnCbxTolerantDeviceDownload_Checked(object sender, RoutedEventArgs e)
        {
            // Checked and Unchecked both route to one handler that reads the new state back from
            // the sender.
            OnCbxTolerantDeviceDownload_CheckedChanged(sender, e);
        }

        private void OnCbxTolerantDeviceDownload_Unchecked(object sender, RoutedEventArgs e)
        {
            OnCbxTolerantDeviceDownload_CheckedChanged(sender, e);
        }

        private void OnCbxTolerantDeviceDownload_CheckedChanged(object sender, RoutedEventArgs e)
        {
            bool fSelect = (sender as System.Windows.Controls.CheckBox).IsChecked ?? false;
            // A read-only parameter keeps its stored value, but the checkbox still shows the click
            // and OK is re-evaluated.
            if (!m_tempConfigParameters.TolerantDeviceDownload.IsReadOnly)
            {
                m_tempConfigParameters.TolerantDeviceDownload.Value = fSelect;
            }
            EnableButtonOk();
        }
        #endregion

        #region CloudUpdateUrl
        private void OnTbCloudUpdateUrl_TextChanged(object sender, RoutedEventArgs e)
        {
            // Validates only; the URL reaches the copy when the box loses focus.
            System.Windows.Controls.TextBox text_box = sender as System.Windows.Controls.TextBox;
            // check current value
            CheckTextBoxCloudUpdateUrl(text_box);

            EnableButtonOk();
        }

        private void OnTbCloudUpdateUrl_LostFocus(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.TextBox text_box = sender as System.Windows.Controls.TextBox;
            // Passing true lets a valid URL be stored in the copy.
            CheckTextBoxCloudUpdateUrl(text_box, true);            
        }
        #endregion

        #region Proxy
        private void OnCbxUseProxy_Checked(object sender, RoutedEventArgs e)
        {
            OnCbxUseProxy_CheckedChanged(sender, e);
        }

        private void OnCbxUseProxy_Unchecked(object sender, RoutedEventArgs e)
        {
            OnCbxUseProxy_CheckedChanged(sender, e);
        }

        private void OnCbxUseProxy_CheckedChanged(object sender, RoutedEventArgs e)
        {
            bool fSelect = (sender as System.Windows.Controls.CheckBox).IsChecked ?? false;
            // The proxy fields still follow the checkbox when UseProxy itself is read-only and
            // keeps its stored value.
            if (!m_tempConfigParameters.UseProxy.IsReadOnly)
            {
                m_tempConfigParameters.UseProxy.Value = fSelect;
            }
            // enable and stress separate updating parameters
            EnableAndCheckProxyParameters(fSelect);

            EnableButtonOk();
        }

        private void OnTbProxyHost_TextChanged(object sender, RoutedEventArgs e)
        {
            // Checked on each keystroke so the colour and OK button update live, while the stored
            // host stays as it was.
            System.Windows.Controls.TextBox text_box = sender as System.Windows.Controls.TextBox;

            // check current value
            CheckTextBoxProxyHost(text_box);

            EnableButtonOk();
        }

        private void OnTbProxyHost_LostFocus(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.TextBox text_box = sender as System.Windows.Controls.TextBox;

            // On focus loss a valid host is written into the copy. An invalid one leaves the
            // previously stored host in place and the box stays red.
            CheckAndSetTextBoxProxyHost(text_box);

            EnableButtonOk();
        }

        /// <summary>
        /// Setting Handled on the preview event stops the key before the text box inserts it. Text
        /// that arrives by other means, such as pasting, is still judged by
        /// OnTbProxyPort_TextChanged.
        /// </summary>
        private void OnTbProxyPort_PreviewKeyDown(object sender, KeyEventArgs args)
        {
            // zulässige Tasten
            if (!IsValidKey(args.Key))
            {
                // unterdrücken
                args.Handled = true;
                return;
            }
        }

        private void OnTbProxyPort_TextChanged(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.TextBox text_box = (sender as System.Windows.Controls.TextBox);
            // check current value
            CheckTextBoxProxyPort(text_box);

            EnableButtonOk();
        }

        private void OnTbProxyPort_LostFocus(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.TextBox text_box = sender as System.Windows.Controls.TextBox;

            // Stores the port only when the text parses and passes the parameter's check, then
            // re-evaluates OK.
            CheckAndSetTextBoxProxyPort(text_box);

            EnableButtonOk();
        }
        #endregion

        #region help
        /// <summary>
        /// Resets the box to white, then validates its text against the copy's CloudUpdateUrl and
        /// turns it red on failure. With _fSetValueIfValid true, a valid text is also stored.
        /// </summary>
        private bool CheckTextBoxCloudUpdateUrl(System.Windows.Controls.TextBox _tbCloudUpdateUrl, bool _fSetValueIfValid = false)
        {
            bool fIsValid = true;

            _tbCloudUpdateUrl.Background = brBACKGROUND_VALID;

            if (!CheckCloudUpdateUrl(_tbCloudUpdateUrl.Text, m_tempConfigParameters.CloudUpdateUrl, _fSetValueIfValid))
            {
                _tbCloudUpdateUrl.Background = brBACKGROUND_INVALID;
                fIsValid = false;
            }

            return fIsValid;
        }

        /// <summary>
        /// Follows the same pattern as CheckProxyPort: it validates a long against the given
        /// parameter and stores it only when it is valid, storing is requested, and the parameter
        /// is writable.
        /// </summary>
        private bool CheckDateTimeOfLastCloudUpdate(long _lNewValue, CSParameterLong _parameter, bool _fSetValueIfValid = false)
        {
            bool fIsValid = true;

            if (!_parameter.IsValidValue(_lNewValue))
            {
                fIsValid = false;
            }

            if (fIsValid && _fSetValueIfValid && !_parameter.IsReadOnly)
            {
                _parameter.Value = _lNewValue;
            }

            return fIsValid;
        }

        private bool CheckTextBoxProxyHost(System.Windows.Controls.TextBox _tbProxyHost, bool _fSetValueIfValid = false)
        {
            bool fIsValid = true;

            _tbProxyHost.Background = brBACKGROUND_VALID;

            if (!CheckProxyHost(_tbProxyHost.Text, m_tempConfigParameters.ProxyHost, _fSetValueIfValid))
            {
                _tbProxyHost.Background = brBACKGROUND_INVALID;
                fIsValid = false;
            }

            return fIsValid;
        }

        /// <summary>
        /// The CheckAndSet wrappers fix _fSetValueIfValid to true, while the plain checks leave it
        /// false, so typing alone never changes a stored host, port or URL.
        /// </summary>
        private bool CheckAndSetTextBoxProxyHost(System.Windows.Controls.TextBox _tbProxyHost)
        {
            return CheckTextBoxProxyHost(_tbProxyHost, true);
        }

        private bool CheckCloudUpdateUrl(string _sNewValue, CSParameterString _parameter, bool _fSetValueIfValid = false)
        {
            return CheckUrl(_sNewValue, _parameter, _fSetValueIfValid);
        }

        private bool CheckProxyHost(string _sNewValue, CSParameterString _parameter, bool _fSetValueIfValid = false)
        {
            return CheckHost(_sNewValue, _parameter, _fSetValueIfValid);
        }

        /// <summary>
        /// Both tests run independently and must both pass: the parameter's own IsValidValue and
        /// CSHelper.IsValidUrlString. Storing also needs a writable parameter, so valid text for a
        /// read-only parameter returns true yet changes nothing.
        /// </summary>
        private bool CheckUrl(string _sNewValue, CSParameterString _parameter, bool _fSetValueIfValid = false)
        {
            bool fIsValid = true;

            if (!_parameter.IsValidValue(_sNewValue))
            {
                fIsValid = false;
            }
            if (!CSHelper.IsValidUrlString(_sNewValue))
            {
                fIsValid = false;
            }

            if (fIsValid && _fSetValueIfValid && !_parameter.IsReadOnly)
            {
                _parameter.Value = _sNewValue;
            }

            return fIsValid;
        }
        
        /// <summary>
        /// Mirrors CheckUrl, with CSHelper.IsValidHostString in place of the URL test.
        /// </summary>
        private bool CheckHost(string _sNewValue, CSParameterString _parameter, bool _fSetValueIfValid = false)
        {
            bool fIsValid = true;

            if (!_parameter.IsValidValue(_sNewValue))
            {
                fIsValid = false;
            }

            if (!CSHelper.IsValidHostString(_sNewValue))
            {
                fIsValid = false;
            }

            if (fIsValid && _fSetValueIfValid && !_parameter.IsReadOnly)
            {
                _parameter.Value = _sNewValue;
            }

            return fIsValid;
        }

        private bool CheckAndSetProxyHost(string _sNewValue, CSParameterString _parameter)
        {
            return CheckProxyHost(_sNewValue, _parameter, true);
        }

        private bool CheckTextBoxProxyPort(System.Windows.Controls.TextBox _tbProxyPort, bool _fSetValueIfValid = false)
        {
            bool fIsValid = true;

            _tbProxyPort.Background = brBACKGROUND_VALID;

            // -1 is the fallback value. Convert.ToUInt16 throws on empty or non-numeric text and
            // on numbers above 65535, and the empty catch keeps -1 in those cases; e.g. "8080"
            // gives 8080, while "70000" and "" leave -1. The resulting number, -1 included, goes
            // to CheckProxyPort.
            long lPort = -1;
            try
            {
                lPort = Convert.ToUInt16(_tbProxyPort.Text);
            }
            catch { }

            if (!CheckProxyPort(lPort, m_tempConfigParameters.ProxyPort, _fSetValueIfValid))
            {
                _tbProxyPort.Background = brBACKGROUND_INVALID;
                fIsValid = false;
            }

            return fIsValid;
        }

        private bool CheckAndSetTextBoxProxyPort(System.Windows.Controls.TextBox _tbProxyPort)
        {
            return CheckTextBoxProxyPort(_tbProxyPort, true);
        }

        /// <summary>
        /// Same validate-then-optionally-store pattern as CheckUrl, but it tests only the
        /// parameter's IsValidValue, since the text has already been parsed.
        /// </summary>
        private bool CheckProxyPort(long _lNewValue, CSParameterLong _parameter, bool _fSetValueIfValid = false)
        {
            bool fIsValid = true;

            if (!_parameter.IsValidValue(_lNewValue))
            {
                fIsValid = false;
            }

            if (fIsValid && _fSetValueIfValid && !_parameter.IsReadOnly)
            {
                _parameter.Value = _lNewValue;
            }

            return fIsValid;
        }

        private bool CheckAndSetProxyPort(long _lNewValue, CSParameterLong _parameter)
        {
            return CheckProxyPort(_lNewValue, _parameter, true);
        }

        /// <summary>
        /// The labels are disabled while the text boxes become read-only. Both boxes are reset to
        /// white, so red marks from an earlier check vanish when the proxy is switched off.
        /// Switching it on re-checks both boxes and stores any valid value in the copy at once.
        /// </summary>
        private void EnableAndCheckProxyParameters(bool _fIsEnabled)
        {
            lbProxyHost.IsEnabled = _fIsEnabled;
            tbProxyHost.IsReadOnly = !_fIsEnabled;
            tbProxyHost.Background = brBACKGROUND_VALID;
            lbProxyPort.IsEnabled = _fIsEnabled;
            tbProxyPort.IsReadOnly = !_fIsEnabled;
            tbProxyPort.Background = brBACKGROUND_VALID;
            if (_fIsEnabled)
            {
                CheckAndSetTextBoxProxyHost(tbProxyHost);
                CheckAndSetTextBoxProxyPort(tbProxyPort);
            }
        }
        
        private void OnBtnCancel_Click(object _sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a modal WPF window ends ShowDialog with false. The original
            // parameters were never touched, so the copy's edits are dropped.
            DialogResult = false;
        }

        private void OnBtnOK_Click(object _sender, RoutedEventArgs e)
        {
            // execute assignment "backwards" here parameter by parameter
            m_origConfigParameters.CopyParameterValuesFromConfigParameters(m_tempConfigParameters);

            // Values are copied into the caller's object before DialogResult ends the dialog, so
            // the caller sees them once ShowDialog returns true.
            DialogResult = true;

            Close();
        }

        /// <summary>
        /// Checks if the Pressed Key is valid.<br/>
        /// Valid Keys are the NumericKeys and some systemkeys.
        /// </summary>
        /// <param name="_key">Pressed key.</param>
        /// <returns>True if Valid, else False</returns>
        private bool IsValidKey(Key _key)
        {
            // A key passes if it is a digit or one of the listed control keys. Anything else, such
            // as letters, minus or the decimal point, is suppressed.
            bool fIsValid = false;

            // numeric Keys
            if (IsDigit(_key))
            {
                fIsValid = true;
            }
            // systemkeys like delete and backspace
            if (IsSystemKey(_key))
            {
                fIsValid = true;
            }

            return fIsValid;
        }

        /// <summary>
        /// Checks if the Pressed Key is a valid number / digit.
        /// </summary>
        /// <param name="_key">Pressed key.</param>
        /// <returns>True if the Key is a number, else False.</returns>
        private bool IsDigit(Key _key)
        {
            bool fIsValid = false;

            // Relies on D0 to D9 and NumPad0 to NumPad9 each being contiguous in WPF's Key enum,
            // so each range test covers exactly ten keys.
            if ((_key >= Key.D0 && _key <= Key.D9)
                || (_key >= Key.NumPad0 && _key <= Key.NumPad9))
            {
                fIsValid = true;
            }
            return fIsValid;
        }

        /// <summary>
        /// Checks if the Key is a Systemkey like delete, tab, shift...
        /// </summary>
        /// <param name="_key">Key that has to be checked.</param>
        /// <returns>True if the Key is a SystemKey, else False.</returns>
        private bool IsSystemKey(Key _key)
        {
            bool fIsValid = false;
            
            // WPF reports Key.System for Alt and for keys pressed together with Alt, so listing it
            // lets Alt combinations through. Arrows, Back, Delete, Tab and Return keep editing and
            // navigation working.
            if (_key == Key.Escape
                || _key == Key.Tab
                || _key == Key.Capital
                || _key == Key.LeftShift
                || _key == Key.LeftCtrl
                || _key == Key.LWin
                || _key == Key.LeftAlt
                || _key == Key.RightAlt
                || _key == Key.RightCtrl
                || _key == Key.RightShift
                || _key == Key.Left
                || _key == Key.Up
                || _key == Key.Down
                || _key == Key.Right
                || _key == Key.Return
                || _key == Key.Back
                || _key == Key.Delete
                || _key == Key.System)
            {
                fIsValid = true;
            }
            return fIsValid;
        }
        #endregion
    }
}
