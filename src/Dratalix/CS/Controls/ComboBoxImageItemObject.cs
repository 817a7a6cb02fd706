using System.ComponentModel;
using System.Windows.Media;

namespace Dratalix.CS.Controls
{
    /// <summary>
    /// Class of an object for this combo box
    /// is to manage an image (selected and normal) and a text.
    /// </summary>
    public class ComboBoxImageItemObject : IComboBoxImageItemObject, INotifyPropertyChanged
    {
        /// <summary>
        /// Property name of the image (selected) value.
        /// </summary>
        public const string sPROPERTY_NAME_IMAGE_SELECTED = "ImageSelected";

        /// <summary>
        /// Property name of the image value.
        /// </summary>
        public const string sPROPERTY_NAME_IMAGE = "Image";

        /// <summary>
        /// Property name of the text value.
        /// </summary>
        public const string sPROPERTY_NAME_TEXT = "Text";


        /// <summary>
        /// Image (selected) of the item.
        /// </summary>
        private ImageSource m_imgSelected;

        /// <summary>
        /// Image of the item.
        /// </summary>
        private ImageSource m_imgImage;

        /// <summary>
        /// Text of the item.
        /// </summary>
        private string m_sText;


        /// <summary>
        /// Property change event.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// Image (selected) of the item.
        /// </summary>
        public ImageSource ImageSelected
        {
            get
            {
                return m_imgSelected;
            }
            set
            {
                // Setters raise PropertyChanged only when the new value differs from the stored
                // one.
                if (value != m_imgSelected)
                {
                    m_imgSelected = value;
                    // The constant must match the property name, or bindings to this property are
                    // not refreshed.
                    NotifyPropertyChanged(sPROPERTY_NAME_IMAGE_SELECTED);
                }
            }
        }


        /// <summary>
        /// Image of the item.
        /// </summary>
        public ImageSource Image
        {
            get
            {
                return m_imgImage;
            }
            set
            {
                if (value != m_imgImage)
                {
                    m_imgImage = value;
                    NotifyPropertyChanged(sPROPERTY_NAME_IMAGE);
                }
            }
        }


        /// <summary>
        /// Text of the item.
        /// </summary>
        public string Text
        {
            get
            {
                return m_sText;
            }
            set
            {
                if (value != m_sText)
                {
                    m_sText = value;
                    NotifyPropertyChanged(sPROPERTY_NAME_TEXT);
                }
            }
        }


        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="_imgSelected">Image (selected).</param>
        /// <param name="_imgImage">Image.</param>
        /// <param name="_sText">Text.</param>
        public ComboBoxImageItemObject(ImageSource _imgSelected, ImageSource _imgImage, string _sText)
        {
            // The constructor writes the fields directly, so creating an item raises no
            // PropertyChanged.
            m_imgSelected = _imgSelected;
            m_imgImage = _imgImage;
            m_sText = _sText;
        }


        /// <summary>
        /// Overwritten method.
        /// </summary>
        /// <returns>
        /// The value of the property Text.
        /// </returns>
        override public string ToString()
        {
            // Controls that show the item without a template display this text. If Text is null,
            // the result is null.
            return m_sText;
        }


        /// <summary>
        /// Calls PropertyChangedEvent.
        /// </summary>
        /// <param name="_sPropertyName">Name of the property</param>
        protected void NotifyPropertyChanged(string _sPropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(_sPropertyName));
            }
        }
    }
}
