/*
 * Models the contents of the Meta_Update.xml update description: the accepted manufacturer codes,
 * a hardware version with its hardware types, and one MetaUpdateFileInfo per Updatefile element,
 * each carrying its MetaSoftwareVersion list. CSMetaUpdateData.ReadFromXml validates the stream
 * against the embedded Meta_Update.xsd while loading. It then walks the document in three passes
 * (manufacturers, hardware types, update files) and appends the results to the lists handed to the
 * constructor. Any exception stops the read, stores its message in LastErrorMsg and returns false;
 * this includes the first schema error thrown by the validation handler. The stream constructor
 * turns that false into a thrown Exception.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Schema;

namespace Dratalix.CS.ServiceApp
{
    /// <summary>
    /// Pairs a usage tag with a version string taken as raw element text. CSUpdateFileManager
    /// decides what kind of file an update is by comparing Usage exactly, case included, against
    /// the application and updater constants. The stack value matches neither of them there.
    /// </summary>
    public class MetaSoftwareVersion
    {
        public const string sUSAGE_APPLICATION = "application";
        public const string sUSAGE_STACK = "stack";
        public const string sUSAGE_UPDATER = "updater";

        #region Constructors

        /// <summary>
        /// Both values are empty, so such an entry matches no usage constant.
        /// </summary>
        public MetaSoftwareVersion()
            : this(String.Empty, String.Empty)
        {
        }

        public MetaSoftwareVersion(String _sUsage, String _sVersion)
        {
            m_sUsage = _sUsage;
            m_sVersion = _sVersion;
        }
        #endregion Constructors

        #region Member Vars

        private String m_sUsage;

        private String m_sVersion;
        #endregion Member Vars

        #region Properties

        public String Version
        {
            get
            {
                return m_sVersion;
            }
        }

        public String Usage
        {
            get
            {
                return m_sUsage;
            }
        }
        #endregion Properties
    }

    /// <summary>
    /// Describes one Updatefile element. Only Version, SchemaVersion and ActivationDuration have
    /// setters. The SWVersion list is returned by reference and is filled by ReadFromXml after
    /// construction.
    /// </summary>
    public class MetaUpdateFileInfo
    {
        public const int nMAX_NUMBER_OF_SUPPORTED_UPDATE_INTERFACE_OBJECTS = 2;

        #region Constructors

        /// <summary>
        /// These defaults mirror the ones ReadFromXml uses for an Updatefile with no attributes:
        /// invalid interface-object index and type, category None, null flag and schema version,
        /// zeros elsewhere, and an empty software-version list.
        /// </summary>
        public MetaUpdateFileInfo()
            : this(String.Empty,
                   ConstsIntObj.bINTERFACE_OBJECT_INDEX_INVALID,
                   ConstsIntObj.wINTERFACE_OBJECT_TYPE_INVALID,
                   null,
                   EnumCategory.None,
                   0,
                    0,
                   null,
                   0,
                   new List<MetaSoftwareVersion>())
        {
        }

        public MetaUpdateFileInfo(String _sFilename,
                                  byte _bObjectIndex,
                                  UInt16 _wObjectType,
                                  bool? _fnEtsCommissioning,
                                  EnumCategory _eCategory,
                                  int _nProcessingOrder,
                                  UInt16 _wVersion,
                                  UInt16? _wnSchemaVersion,
                                  int _nActivationDuration,
                                  List<MetaSoftwareVersion> _lsSwVersion)
        {
            m_sFileName = _sFilename;
            m_bInterfaceObjectIndex = _bObjectIndex;
            m_wInterfaceObjectType = _wObjectType;
            m_fnEtsCommissioning = _fnEtsCommissioning;
            m_eCategory = _eCategory;
            m_nProcessingOrder = _nProcessingOrder;
            m_wVersion = _wVersion;
            m_wnSchemaVersion = _wnSchemaVersion;
            m_nActivationDuration = _nActivationDuration;
            m_lsSwVersion = _lsSwVersion;
        }
        #endregion Constructors

        #region Constants

        private const string sFILE_EXTENSION = "srec";

        private const string sFILE_EXTENSION_WITH_SEP = "." + sFILE_EXTENSION;

        private const string sFILE_NAME_PART_APPLICATION = "Update_1";

        private const string sFILE_NAME_PART_UPDATER = "Update_2";

        /// <summary>
        /// Equal to the name part plus the extension with its separator: "Update_1" + ".srec" =
        /// "Update_1.srec".
        /// </summary>
        public const string sFILE_NAME_APPLICATION = "Update_1" + sFILE_EXTENSION_WITH_SEP;

        public const string sFILE_NAME_UPDATER = "Update_2" + sFILE_EXTENSION_WITH_SEP;

        /// <summary>
        /// The category attribute must match this text exactly. ReadFromXml maps any other value to
        /// Bugfix.
        /// </summary>
        public const string sCATEGORY_BUGFIX = "bugfix";

        public const string sCATEGORY_FUNCTION = "function";

        public const string sCATEGORY_SECURITY = "security";
        #endregion Constants

        #region Member Vars

        private String m_sFileName;

        private byte m_bInterfaceObjectIndex;

        private ushort m_wInterfaceObjectType;

        /// <summary>
        /// Null when the attribute is absent, so a missing value can be told apart from an explicit
        /// false.
        /// </summary>
        private bool? m_fnEtsCommissioning;

        private EnumCategory m_eCategory;

        private int m_nProcessingOrder;

        private UInt16 m_wVersion;

        /// <summary>
        /// Null unless the schema-version attribute had exactly four characters.
        /// </summary>
        private UInt16? m_wnSchemaVersion;

        private int m_nActivationDuration;

        private List<MetaSoftwareVersion> m_lsSwVersion;
        #endregion Member Vars

        #region Properties

        public String FileName
        {
            get
            {
                return m_sFileName;
            }
        }

        public byte InterfaceObjectIndex
        {
            get
            {
                return m_bInterfaceObjectIndex;
            }
        }

        public ushort InterfaceObjectType
        {
            get
            {
                return m_wInterfaceObjectType;
            }
        }

        public bool? EtsCommissioning
        {
            get
            {
                return m_fnEtsCommissioning;
            }
        }

        public EnumCategory Category
        {
            get
            {
                return m_eCategory;
            }
        }

        public int ProcessingOrder
        {
            get
            {
                return m_nProcessingOrder;
            }
        }

        public UInt16 Version
        {
            get
            {
                return m_wVersion;
            }
            set
            {
                m_wVersion = value;
            }
        }

        public UInt16? SchemaVersion
        {
            get
            {
                return m_wnSchemaVersion;
            }
            set
            {
                m_wnSchemaVersion = value;
            }
        }

        public int ActivationDuration
        {
            get
            {
                return m_nActivationDuration;
            }
            set
            {
                m_nActivationDuration = value;
            }
        }

        public List<MetaSoftwareVersion> SWVersion
        {
            get
            {
                return m_lsSwVersion;
            }
        }
        #endregion Properties
    }

    public class CSMetaUpdateData
    {
        #region Constructors

        /// <summary>
        /// Empty lists and hardware version 0x00 until ReadFromXml fills them.
        /// </summary>
        public CSMetaUpdateData(ILogger _log)
            : this(_log, new List<UInt16>(), bDEFAULT_HARDWARE_VERSION, new List<byte[]>(), new List<MetaUpdateFileInfo>())
        {
        }

        /// <summary>
        /// The lists are stored by reference. ReadFromXml appends to them without clearing, so a
        /// caller's list receives the parsed items, and a second read adds a second set.
        /// </summary>
        public CSMetaUpdateData(ILogger _log, List<UInt16> _liManufacturers, byte _bHardwareVersion, List<byte[]> _liHWTypes, List<MetaUpdateFileInfo> _liUpdateFileInfo)
        {
            m_log = _log;
            m_liManufacturers = _liManufacturers;
            m_bHardwareVersion = _bHardwareVersion;
            m_liHWTypes = _liHWTypes;
            m_liUpdateFileInfo = _liUpdateFileInfo;
            m_sLastErrorMsg = String.Empty;
        }

        /// <summary>
        /// Unlike the release-notes loader, this constructor does not rewind the stream. The stream
        /// must already be positioned at the start of the document.
        /// </summary>
        public CSMetaUpdateData(ILogger _log, MemoryStream _msXml)
            : this(_log)
        {
            if (!ReadFromXml(_msXml))
            {
                throw new Exception(m_sLastErrorMsg);
            }
        }

        /// <summary>
        /// Copies each list into a new one, but the elements are shared. The copy holds the same
        /// byte arrays and MetaUpdateFileInfo objects, so setting Version on a file info in the
        /// copy also changes it in the original.
        /// </summary>
        public CSMetaUpdateData(CSMetaUpdateData _updateData) :
            this(_updateData.m_log, new List<UInt16>(_updateData.Manufacturers), 
                                    _updateData.HardwareVersion, 
                                    new List<byte[]>(_updateData.HWTypes), 
                                    new List<MetaUpdateFileInfo>(_updateData.UpdateFileInfo))
        {
        }
        #endregion Constructors

        #region Constants

        public const string sFILE_NAME = "Meta_Update.xml";

        public const string sFILE_NAME_XSD = "Meta_Update.xsd";

        public const byte bDEFAULT_HARDWARE_VERSION = 0x00;

        private const int nMANUFACTURER_LENGTH = 4;

        private const int nHW_TYPE_LENGTH = 12;
        #endregion Constants

        #region Member Vars

        private ILogger m_log;

        private List<UInt16> m_liManufacturers;

        private byte m_bHardwareVersion;

        private List<byte[]> m_liHWTypes;

        private List<MetaUpdateFileInfo> m_liUpdateFileInfo;

        private string m_sLastErrorMsg;
        #endregion Member Vars

        #region Properties

        public List<UInt16> Manufacturers
        {
            get
            {
                return m_liManufacturers;
            }
        }

        public byte HardwareVersion
        {
            get
            {
                return m_bHardwareVersion;
            }
        }

        public List<byte[]> HWTypes
        {
            get
            {
                return m_liHWTypes;
            }
        }

        public List<MetaUpdateFileInfo> UpdateFileInfo
        {
            get
            {
                return m_liUpdateFileInfo;
            }
        }

        public string LastErrorMsg
        {
            get
            {
                return m_sLastErrorMsg;
            }
        }
        #endregion Properties

        #region Methods

        /// <summary>
        /// Runs during Load. Warnings are only logged. The first error is logged and thrown from
        /// inside Load, and it ends up in ReadFromXml's catch block, which ends the read.
        /// </summary>
        private void OnSettings_ValidationEventHandler(object sender, ValidationEventArgs e)
        {
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);

            // Display any warnings or errors.
            if (e.Severity == XmlSeverityType.Warning)
            {
                m_log.Warning("Validation warning when loading: {0}", e.Message);
            }
            else
            {
                if (e.Severity == XmlSeverityType.Error)
                {
                    m_log.Error("Validation error when loading: {0}", e.Message);
                    throw new Exception(e.Message);
                }
            }

            m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);
        }

        /// <summary>
        /// Public, so it can run again on an instance that already holds data. Results are then
        /// appended to the existing lists, and HardwareVersion is overwritten only if a
        /// /Meta/HWTypes node exists. Returns true only if loading and all three passes finish
        /// without an exception.
        /// </summary>
        public bool ReadFromXml(MemoryStream _msXml)
        {
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);
            bool bRet = true;
            XmlReader reader = null;

            m_sLastErrorMsg = String.Empty;

            try
            {
                // Valiate the XML written by the user with the provided schema
                XmlReaderSettings settings = new XmlReaderSettings();
                // Inline DTDs are parsed, while the null resolver stops external references from
                // being fetched.
                settings.DtdProcessing = DtdProcessing.Parse;
                settings.XmlResolver = null;
                settings.ValidationType = ValidationType.Schema;
                settings.Schemas.Add(CSHelper.GetXmlSchemaFromResources(sFILE_NAME_XSD));
                settings.ValidationEventHandler += new ValidationEventHandler(OnSettings_ValidationEventHandler);

                reader = XmlReader.Create(_msXml, settings);
                XmlDocument metaDocument = new XmlDocument();
                metaDocument.Load(reader);

                #region Manufacturer
                // GetElementsByTagName searches the whole document at any depth, so Manufacturer
                // elements are collected from anywhere in the document, in document order.
                XmlNodeList manufacturerList = metaDocument.GetElementsByTagName("Manufacturer");
                foreach (XmlNode manufacturer in manufacturerList)
                {
                    string sManufacturerStr = manufacturer.InnerText;
                    // Only four-character values are parsed, as hexadecimal: "1A2B" gives 0x1A2B =
                    // 6699. Values of any other length are skipped silently. Four characters that
                    // are not all hex digits make Convert throw, and that fails the whole read.
                    if (sManufacturerStr.Length == nMANUFACTURER_LENGTH)
                    {
                        UInt16 wManufacturerCode = Convert.ToUInt16(sManufacturerStr, 16);
                        m_liManufacturers.Add(wManufacturerCode);
                    }
                }
                #endregion Manufacturer

                #region HWTypes
                // Get HW-Types
                XmlNode hwtypes = metaDocument.SelectSingleNode("/Meta/HWTypes");
                // Without this node the hardware version keeps its current value and no hardware
                // types are added.
                if (hwtypes != null)
                {
                    byte bHardwareVersion = bDEFAULT_HARDWARE_VERSION;
                    XmlNode hwVersionNode = hwtypes.Attributes.GetNamedItem("hw_version");
                    if (hwVersionNode != null)
                    {
                        // Parsed as a decimal byte: "3" gives 3. Values above 255 or text that is
                        // not digits throw and fail the read.
                        bHardwareVersion = Convert.ToByte(hwVersionNode.Value);
                    }
                    m_bHardwareVersion = bHardwareVersion;
                    // Every child is considered, whatever its element name.
                    foreach (XmlNode hwType in hwtypes.ChildNodes)
                    {
                        string sHwType = hwType.InnerText;
                        // Only strings of exactly twelve characters are converted. Shorter or
                        // longer ones are skipped without an error.
                        if (sHwType.Length == nHW_TYPE_LENGTH)
                        {
                            byte[] baHwType = CSHelper.ConvertStringToByteArray(sHwType);
                            m_liHWTypes.Add(baHwType);
                        }
                    }
                }
                #endregion HWTypes

                #region Updatefiles
                // Get Update Image Information
                XmlNodeList updateFileList = metaDocument.GetElementsByTagName("Updatefile");
                // Each Updatefile yields exactly one MetaUpdateFileInfo, even with no attributes
                // at all. The locals below are reset for each element, so no value carries over
                // from the previous file.
                foreach (XmlNode updateFile in updateFileList)
                {
                    String sFileName = String.Empty;
                    byte bInterfaceObjectIndex = ConstsIntObj.bINTERFACE_OBJECT_INDEX_INVALID;
                    UInt16 wInterfaceObjectType = ConstsIntObj.wINTERFACE_OBJECT_TYPE_INVALID;
                    bool? fnEtsCommissioning = null;
                    EnumCategory eCategory = EnumCategory.None;
                    int nProcessingOrder = 0;
                    UInt16 wVersion = 0;
                    UInt16? wnSchemaVersion = null;
                    int nActivationDuration = 0;

                    // Unknown attribute names are ignored. Numeric attributes go through Convert,
                    // so non-numeric or out-of-range text throws and aborts the whole read.
                    // ets-commissioning accepts only true/false text, in any letter case.
                    foreach (XmlAttribute attribute in updateFile.Attributes)
                    {
                        switch (attribute.LocalName)
                        {
                            case "name": sFileName = attribute.Value; break;
                            case "interface-object-index": bInterfaceObjectIndex = Convert.ToByte(attribute.Value); break;
                            case "interface-object-type": wInterfaceObjectType = Convert.ToUInt16(attribute.Value); break;
                            case "ets-commissioning": fnEtsCommissioning = Convert.ToBoolean(attribute.Value); break;
                            case "activation-duration": nActivationDuration = Convert.ToInt32(attribute.Value); break;
                            case "category":
                            {
                                switch (attribute.Value)
                                { // Zu Testzwecken Default auf bugfix geaendert!
                                    // Matching is exact: "Function" with a capital letter falls
                                    // through to the default branch and becomes Bugfix.
                                    case MetaUpdateFileInfo.sCATEGORY_BUGFIX: { eCategory = EnumCategory.Bugfix; break; }
                                    case MetaUpdateFileInfo.sCATEGORY_FUNCTION: { eCategory = EnumCategory.Function; break; }
                                    case MetaUpdateFileInfo.sCATEGORY_SECURITY: { eCategory = EnumCategory.Security; break; }
                                    default: { eCategory = EnumCategory.Bugfix; break; }
                                }
                                break;
                            }
                            case "processingorder": nProcessingOrder = Convert.ToInt32(attribute.Value); break;
                            case "version":
                            {
                                String sVersion = attribute.Value;
                                // The version must be four hex digits. Any other length is
                                // replaced by "0000", so "1.2" gives 0 instead of failing, while
                                // "0102" gives 0x0102 = 258. Four characters that are not hex
                                // digits still throw.
                                if (sVersion.Length != 4)
                                {
                                    sVersion = "0000";
                                }
                                wVersion = Convert.ToUInt16(sVersion, 16);
                                break;
                            }
                            case "schema-version":
                            {
                                String sSchemaVersion = attribute.Value;
                                // Any other length leaves the schema version null rather than
                                // zero.
                                if (sSchemaVersion.Length == 4)
                                {
                                    wnSchemaVersion = Convert.ToUInt16(sSchemaVersion, 16);
                                }
                                break;
                            }
                        }
                    }

                    MetaUpdateFileInfo updateFileInfo = new MetaUpdateFileInfo(sFileName, 
                                                                               bInterfaceObjectIndex, 
                                                                               wInterfaceObjectType, 
                                                                               fnEtsCommissioning, 
                                                                               eCategory, 
                                                                               nProcessingOrder, 
                                                                               wVersion, 
                                                                               wnSchemaVersion, 
                                                                               nActivationDuration, 
                                                                               new List<MetaSoftwareVersion>());

                    // Only SWVersion children are read. Each becomes one MetaSoftwareVersion in
                    // document order, with an empty Usage if the usage attribute is missing.
                    foreach (XmlNode node in updateFile.ChildNodes)
                    {
                        switch (node.LocalName)
                        {
                            case "SWVersion":
                            {
                                String sSwVersion = node.InnerText;
                                String sUsage = String.Empty;
                                foreach (XmlAttribute attribute in node.Attributes)
                                {
                                    switch (attribute.LocalName)
                                    {
                                        case "usage":
                                        {
                                            sUsage = attribute.Value;
                                            break;
                                        }
                                    }
                                }
                                // The SWVersion property returns the object's own list, so the new
                                // entry lands in updateFileInfo.
                                updateFileInfo.SWVersion.Add(new MetaSoftwareVersion(sUsage, sSwVersion));
                                break;
                            }
                        }
                    }
 
                    m_liUpdateFileInfo.Add(updateFileInfo);
                }
                #endregion Updatefiles
            }
            catch (Exception e)
            { // Xml-Validation failed!
                // Items appended before the exception stay in the lists. The stream constructor
                // discards them by throwing, but a direct caller of this public method sees the
                // partly filled lists.
                bRet = false;
                m_sLastErrorMsg = e.Message;
                m_log.Report("Import of xml file failed. Exception: {0}", e.Message);
                m_log.Error("Function '{0}.{1}(...)': Exception: {2}", GetType().Name, new StackFrame().GetMethod().Name, e.ToString());
            }
            finally
            {
                // The reader is closed on both paths. The caller's stream stays open, because
                // CloseInput keeps its default.
                if (reader != null)
                {
                    reader.Close();
                }
            }

            m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);
            return bRet;
        }
        #endregion Methods
    }
}
