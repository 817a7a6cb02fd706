/*
 * Hosts the application's help page. Init picks a localized help folder next to the assembly that
 * contains this control. Depending on the major ETS version, it then either shows the page in an
 * embedded frame or shows a button that opens the page externally. Two grid rows are toggled so
 * that only one of frame and button takes space. The constructor wires the button, but the help
 * path stays empty until Init runs.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace Dratalix.CS.ServiceApp.Controls
{
    public partial class TabItemHelpView : UserControl
    {
        #region MEMBERS

        private string m_sHelpLocation;

        #endregion MEMBERS

        public TabItemHelpView()
        {
            InitializeComponent();

            m_sHelpLocation = string.Empty;
            tbTextHelp.Text = string.Format(Properties.Resources.sFormatTextHelpShowHelp, "Zenvidex Service App");
            btnShowHelp.Click += new RoutedEventHandler(OnBtnShowHelp_Click);
        }

        #region INIT

        public void Init(ILogger _log, IEtsInfo _etsInfo)
        {
            if (_log == null)
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", nameof(_log)));
            }

            if (_etsInfo == null)
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", nameof(_etsInfo)));
            }

            _log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);

            // Help is looked up relative to the folder of the assembly that defines this control,
            // not the working directory.
            string sHelpLocation = Path.GetDirectoryName(GetType().Assembly.Location);
            string sHelpFolder = @"help\en-US\";
            string sHelpRelativePath = sHelpFolder;
            // Only German and French map to their own folders; English and any other language keep
            // the en-US default.
            switch (_etsInfo.PresentationCulture.TwoLetterISOLanguageName)
            {
                case "de":
                    sHelpRelativePath = @"help\de-DE\";
                    break;
                case "fr":
                    sHelpRelativePath = @"help\fr-FR\";
                    break;
                case "en":
                    break;
            }
            // Falls back to en-US when the localized folder is absent, for example a French
            // culture with no help\fr-FR folder. The en-US folder itself is not checked.
            if (!Directory.Exists(Path.Combine(sHelpLocation, sHelpRelativePath)))
            {
                sHelpRelativePath = sHelpFolder;
            }
            sHelpRelativePath += "index.html";
            m_sHelpLocation = Path.Combine(sHelpLocation, sHelpRelativePath);
            // The path from Path.Combine is absolute, so Uri parses it as a file URI for the
            // frame.
            var uriHelpLocation = new Uri(m_sHelpLocation);
            // Versions below 6 show the page inside the embedded frame. Version 6 and later show
            // only the button, which passes the path to the Windows Forms help viewer.
            if (CSVersion.GetMajorEtsVersion() < CSEtsInfo.nMAJOR_ETS_VERSION_6)
            {
                this.ShowHelpFrame();
                frHelp.Navigate(uriHelpLocation);
            }
            else
            {
                this.ShowHelpButton();
            }

            _log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);
        }

        private void ShowHelpFrame()
        {
            // Star heights of 0 and 1 give all of the grid's space to the frame row and collapse
            // the button row.
            rowHelpButton.Height = new GridLength(0, GridUnitType.Star);
            rowHelpFrame.Height = new GridLength(1, GridUnitType.Star);
        }

        private void ShowHelpButton()
        {
            rowHelpFrame.Height = new GridLength(0, GridUnitType.Star);
            rowHelpButton.Height = new GridLength(1, GridUnitType.Star);
        }

        #endregion INIT

        #region EVENTS

        private void OnBtnShowHelp_Click(object sender, RoutedEventArgs e)
        {
            // The path stays empty until Init has computed it, so clicks before Init do nothing.
            if (m_sHelpLocation != string.Empty)
            {
                // Passes no parent control; Help.ShowHelp opens the given file path.
                System.Windows.Forms.Help.ShowHelp(null, m_sHelpLocation);
            }
        }

        #endregion EVENTS
    }
}
