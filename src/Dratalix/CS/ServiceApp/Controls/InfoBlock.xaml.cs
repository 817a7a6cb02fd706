/*
 * Small text block whose content is set through Init, optionally filled in with string.Format
 * placeholders. Show and Hide toggle the visibility of the control itself.
 */
using System.Windows.Controls;

namespace Dratalix.CS.ServiceApp.Controls
{
    public partial class InfoBlock : UserControl
    {
        private const string sDEFAULTTEXT = "No Text defined!";

        private string m_sInfoText;

        public InfoBlock()
        {
            InitializeComponent();

            // Shows a placeholder text until a caller runs Init with real content.
            Init(sDEFAULTTEXT);
        }

        /// <summary>
        /// Can be called any number of times; each call replaces the stored text and the displayed
        /// text.
        /// </summary>
        public void Init(string _sInfoText, params object[] _obj)
        {
            // Text inititalisieren
            InitInfoText( _sInfoText, _obj);

            // Controls initialisieren
            InitControls();
        }

        /// <summary>
        /// Inhaltstext für diese Infoblock initialisieren.
        /// </summary>
        private void InitInfoText( string _sInfoText, params object[] _obj)
        {
            // Text initialisieren
            string sInfoText = _sInfoText;

            // Auch Platzhalter verarbeiten
            if ((_obj != null) && (_obj.Length > 0))
            {
                // Formatting runs only when arguments are passed, so text without arguments is
                // used verbatim and its braces need no escaping.
                try
                {
                    sInfoText = string.Format( _sInfoText, _obj);
                }
                catch (System.Exception ex)
                {
                    // A format error, such as "{1}" with a single argument, is not thrown; its
                    // exception message becomes the displayed text instead.
                    sInfoText = ex.Message;
                }
            }

            // Text sichern
            m_sInfoText = sInfoText;
        }

        /// <summary>
        /// Controls dieses Blockes initialisieren.
        /// </summary>
        private void InitControls()
        {
            tbInfoText.Text = m_sInfoText;
        }

        public void Show()
        {
            this.Visibility = System.Windows.Visibility.Visible;
        }

        public void Hide()
        {
            this.Visibility = System.Windows.Visibility.Collapsed;
        }
    }
}
