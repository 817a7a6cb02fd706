/*
 * Maps a MessageBoxImage value to one of eight bitmaps that are loaded from relative resource URIs
 * into static fields. The same instances are returned on every call, so all callers share them.
 * None, and any value without a case in the switch, yields null.
 */
using System.Windows.Media.Imaging;

namespace Dratalix.CS.KnxEtsAppLibrary.MessageBoxes
{
    public static class MessageBoxImages
    {
        #region Constants

        private const string m_sASSEMBLY_INFO = @"/Zenvidex.CS.ServiceApp";
        private const string m_sRESOURCES_PATH = @"component/KnxEtsAppLibrary/MessageBoxes/Resources/";
        /// <summary>
        /// Forms the relative resource URI "/&lt;assembly&gt;;component/&lt;folder&gt;/", to which
        /// each file name is appended. The images resolve only if the named assembly contains them
        /// at that folder path.
        /// </summary>
        private const string m_sURI_PATH = m_sASSEMBLY_INFO + ";" + "component/" + "KnxEtsAppLibrary/MessageBoxes/Resources/";
        #endregion

        #region Attributes

        /// <summary>
        /// All eight images are built by field initializers before the first GetImage call and are
        /// then reused.
        /// </summary>
        private static BitmapImage m_imgInformation = new BitmapImage(new System.Uri(m_sURI_PATH + @"Information.png", System.UriKind.Relative));
        private static BitmapImage m_imgQuestion = new BitmapImage(new System.Uri(m_sURI_PATH + @"Question.png", System.UriKind.Relative));
        private static BitmapImage m_imgWarning = new BitmapImage(new System.Uri(m_sURI_PATH + @"Warning.png", System.UriKind.Relative));
        private static BitmapImage m_imgError = new BitmapImage(new System.Uri(m_sURI_PATH + @"Error.png", System.UriKind.Relative));
        private static BitmapImage m_imgSecure = new BitmapImage(new System.Uri(m_sURI_PATH + @"Secure.png", System.UriKind.Relative));
        private static BitmapImage m_imgLock = new BitmapImage(new System.Uri(m_sURI_PATH + @"Lock.png", System.UriKind.Relative));
        private static BitmapImage m_imgProgress = new BitmapImage(new System.Uri(m_sURI_PATH + @"Progress.png", System.UriKind.Relative));
        private static BitmapImage m_imgImport = new BitmapImage(new System.Uri(m_sURI_PATH + @"Import.png", System.UriKind.Relative));

        #endregion

        #region Public Methods

        /// <summary>
        /// Starts from null and sets the result only in a matching case, so None and any value
        /// missing from the switch both fall through to null.
        /// </summary>
        public static BitmapImage GetImage(MessageBoxImage _eImage)
        {
            BitmapImage imgResult = null;
            switch (_eImage)
            {
                case MessageBoxImage.Information:
                    imgResult = m_imgInformation;
                    break;
                case MessageBoxImage.Question:
                    imgResult = m_imgQuestion;
                    break;
                case MessageBoxImage.Warning:
                    imgResult = m_imgWarning;
                    break;
                case MessageBoxImage.Error:
                    imgResult = m_imgError;
                    break;
                case MessageBoxImage.Secure:
                    imgResult = m_imgSecure;
                    break;
                case MessageBoxImage.Lock:
                    imgResult = m_imgLock;
                    break;
                case MessageBoxImage.Progress:
                    imgResult = m_imgProgress;
                    break;
                 case MessageBoxImage.Import:
                    imgResult = m_imgImport;
                    break;
                case MessageBoxImage.None:
                    break;
            }
            return imgResult;
        }

        #endregion
    };
}
