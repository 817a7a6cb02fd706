using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Media;


namespace Dratalix.CS.Controls
{
    /// <summary>
    /// Object for the custom tree view item
    /// An object can be an image, a text and an optional text (for short messages).
    /// </summary>
    public class CustomTreeViewItemObject : ICustomTreeViewItemObject, INotifyPropertyChanged
    {
        /// <summary>
        /// Property name for the image of the node.
        /// </summary>
        public const string sPROPERTY_NAME_NODE_IMAGE = "NodeImage";

        /// <summary>
        /// Property name for the text of the node.
        /// </summary>
        public const string sPROPERTY_NAME_NODE_TEXT = "NodeText";

        /// <summary>
        /// Property name for the optional text for the node.
        /// </summary>
        public const string sPROPERTY_NAME_OPTIONAL_TEXT = "OptionalText";

        /// <summary>
        /// Property name for the optional viewbox for the node.
        /// </summary>
        public const string sPROPERTY_NAME_OPTIONAL_VIEWBOX = "OptionalViewbox";

        /// <summary>
        /// Property name for the do rotate flag for the optional viewbox for the node.
        /// </summary>
        public const string sPROPERTY_NAME_OPTIONAL_VIEWBOX_DO_ROTATE = "OptionalViewboxDoRotate";


        /// <summary>
        /// Image of the node.
        /// </summary>
        private ImageSource m_imgNodeImage;

        /// <summary>
        /// Text of the node.
        /// </summary>
        private string m_sNodeText;

        /// <summary>
        /// Optional text of the node.
        /// </summary>
        private string m_sOptionalText;

        /// <summary>
        /// Optional viewbox for the node.
        /// </summary>
        private Viewbox m_vbOptionalViewbox;

        /// <summary>
        /// Flag to note the viewbox should be rotate.
        /// </summary>
        private bool m_fOptionalViewboxDoRotate;


        /// <summary>
        /// Property change event.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// Image of the node.
        /// </summary>
        public ImageSource NodeImage
        {
            get
            {
                return m_imgNodeImage;
            }
            set
            {
                // Setters raise PropertyChanged only when the value differs. The matching
                // sPROPERTY_NAME_* constant must equal the property name for bindings to refresh.
                if (value != m_imgNodeImage)
                {
                    m_imgNodeImage = value;
                    NotifyPropertyChanged(sPROPERTY_NAME_NODE_IMAGE);
                }
            }
        }


        /// <summary>
        /// Text of the node.
        /// </summary>
        public string NodeText
        {
            get
            {
                return m_sNodeText;
            }
            set
            {
                // Strings are compared by value, so assigning equal text raises no event.
                if (value != m_sNodeText)
                {
                    m_sNodeText = value;
                    NotifyPropertyChanged(sPROPERTY_NAME_NODE_TEXT);
                }
            }
        }


        /// <summary>
        /// Optional text of the node.
        /// </summary>
        public string OptionalText
        {
            get
            {
                return m_sOptionalText;
            }
            set
            {
                if (value != m_sOptionalText)
                {
                    m_sOptionalText = value;
                    NotifyPropertyChanged(sPROPERTY_NAME_OPTIONAL_TEXT);
                }
            }
        }


        /// <summary>
        /// Optional viewbox of the node.
        /// </summary>
        public Viewbox OptionalViewbox
        {
            get
            {
                return m_vbOptionalViewbox;
            }
            set
            {
                // A Viewbox is a WPF element, and an element can have only one visual parent, so
                // one instance cannot be shown by two nodes at the same time.
                if (value != m_vbOptionalViewbox)
                {
                    m_vbOptionalViewbox = value;
                    NotifyPropertyChanged(sPROPERTY_NAME_OPTIONAL_VIEWBOX);
                }
            }
        }


        /// <summary>
        /// Flag to note the optional viewbox should rotate.
        /// </summary>
        public bool OptionalViewboxDoRotate
        {
            get
            {
                return m_fOptionalViewboxDoRotate;
            }
            set
            {
                if (value != m_fOptionalViewboxDoRotate)
                {
                    m_fOptionalViewboxDoRotate = value;
                    NotifyPropertyChanged(sPROPERTY_NAME_OPTIONAL_VIEWBOX_DO_ROTATE);
                }
            }
        }


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="_imgNodeImage">Image of the node.</param>
        /// <param name="_sNodeText">Text of the node.</param>
        /// <param name="_sOptionalText">Optional text of the node.</param>
        /// <param name="_vbOptionalViewbox">Optional viewbox of the node.</param>
        /// <param name="_fOptionalViewboxDoRotate">Flag to note the optional viewbox should rotate.</param>
        public CustomTreeViewItemObject(
          ImageSource _imgNodeImage,
          string _sNodeText,
          string _sOptionalText,
          Viewbox _vbOptionalViewbox,
          bool _fOptionalViewboxDoRotate
          )
        {
            // The constructor writes the fields directly, so creating an object raises no
            // PropertyChanged.
            this.m_imgNodeImage = _imgNodeImage;
            this.m_sNodeText = _sNodeText;
            this.m_sOptionalText = _sOptionalText;
            this.m_vbOptionalViewbox = _vbOptionalViewbox;
            this.m_fOptionalViewboxDoRotate = _fOptionalViewboxDoRotate;
        }


        /// <summary>
        /// Overwritten
        /// </summary>
        /// <returns>
        /// The text of the node.
        /// </returns>
        override public string ToString()
        {
            // Controls that show the object without a template display the node text. If the node
            // text is null, the result is null.
            return m_sNodeText;
        }


        /// <summary>
        /// Calls PropertyChangedEvent
        /// </summary>
        /// <param name="_sPropertyName">Name of the property</param>
        protected void NotifyPropertyChanged(string _sPropertyName)
        {
            // Nothing happens when no handler is attached.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(_sPropertyName));
            }
        }

    }
}
