using System;
using System.Xml.Serialization;


namespace Dratalix.CS.ServiceApp
{
   /// <summary>
   /// Every concrete entry type must be reachable through XmlInclude, or serialization of the Files
   /// list fails for it.
   /// </summary>
   [XmlInclude(typeof(UpdateDataEntrySoftwareBase))]
   [XmlInclude(typeof(UpdateDataEntryReleaseNotes))]
   public abstract class UpdateDataEntryBase : IUpdateDataEntry
   {
      #region Constants
      /// <summary>
      /// Default manufacturer ID is KNX manufacturer ID
      /// </summary>
      private const ushort wDEFAULT_MANUFACTURER_ID = 0;

      /// <summary>
      /// Default hardware type is "empty"
      /// </summary>
      private static readonly byte[] baDEFAULT_HARDWARE_TYPE = new byte[] { };

      /// <summary>
      /// Default version is 0x00.
      /// </summary>
      public const ushort wDEFAULT_VERSION = 0x00;

      /// <summary>
      /// Downdate flag.
      /// </summary>
      private const ushort wMASK_FLAG_DOWNDATE = 0x8000;

      /// <summary>
      /// The low 15 bits hold the firmware version, and the top bit marks a downdate. For example,
      /// 0x8012 is a downdate to version 0x0012.
      /// </summary>
      private const ushort wMASK_FW_VERSION = 0x7FFF;

      /// <summary>
      /// Constants for calculating hash codes.
      /// </summary>
      private const int nHASHING_BASE = 1430287;
      private const int nHASHING_MULTIPLIER = 7302013;
      #endregion Constants


      #region Members
      private string m_sFileName;
      private byte[] m_baData;
      private ushort m_wVersion;
      private Guid m_guid;
      #endregion Members


      #region Properties
      #region IUpdateDataEntry Member
      [XmlElement("FileName")]
      public string InitFileName
      {
         get
         {
            return m_sFileName;
         }
         set
         {
            m_sFileName = value;
         }
      }

      [XmlIgnore]
      public string FileName
      {
         get
         {
            return m_sFileName;
         }
      }

      /// <summary>
      /// Returns the content of the data file.
      /// </summary>
      [XmlIgnore]
      public byte[] Data
      {
         get
         {
            return m_baData;
         }
         set
         {
            m_baData = value;
         }
      }

      [XmlElement("Version")]
      public string InitVersion
      {
         get
         {
            // Written as exactly four uppercase hex digits without a prefix. For example, 18
            // becomes "0012".
            return GetVersionAsString();
         }
         set
         {
            SetVersionFromString(value);
         }
      }

      [XmlIgnore]
      public ushort Version
      {
         get
         {
            return m_wVersion;
         }
      }

      [XmlIgnore]
      public ushort VersionWithoutDowndateFlag
      {
         get
         {
            return GetVersionWithoutDowndateFlag(m_wVersion);
         }
      }

      [XmlIgnore]
      public bool IsDowndate
      {
         // True when the top bit is set. For example, 0x8000 and above are downdates, while 0x7FFF
         // is an update.
         get
         {
            return IsVersionForDowndate(m_wVersion);
         }
      }

      [XmlElement("Guid")]
      public Guid InitGuid
      {
         get
         {
            return m_guid;
         }
         set
         {
            m_guid = value;
         }
      }


      [XmlIgnore]
      public Guid Guid
      {
         get
         {
            return m_guid;
         }
      }
      #endregion
      #endregion Properties


      #region Constructor/Destructor
      /// <summary>
      /// Default constructor.
      /// </summary>
      public UpdateDataEntryBase()
         : this(string.Empty, wDEFAULT_VERSION, new byte[] { }, Guid.Empty)
      {
      }

      /// <summary>
      /// Constructor with parameters
      /// </summary>
      /// <param name="_sFileName"></param>
      /// <param name="_wVersion"></param>
      /// <param name="_baFileData"></param>
      /// <param name="_guid"></param>
      public UpdateDataEntryBase(string _sFileName, ushort _wVersion, byte[] _baFileData, Guid _guid)
      {
         m_sFileName = _sFileName;
         m_baData = _baFileData;
         m_wVersion = _wVersion;
         m_guid = _guid;
      }
      #endregion Constructor/Destructor


      #region Public methods
      public override bool Equals(object _obj)
      {
         if (_obj == null || !GetType().Equals(_obj.GetType()))
         {
            return false;
         }

         UpdateDataEntryBase that = (UpdateDataEntryBase)_obj;
         // Only file name and the raw version, including the downdate bit, are compared. Data and
         // Guid are not.
         return FileName == that.FileName &&
            Version == that.Version;
      }

      public override int GetHashCode()
      {
         // Data and Guid feed the hash but not Equals, so equal entries can have different hash
         // codes; do not use these objects as dictionary keys.
         return (((((((unchecked(nHASHING_BASE * nHASHING_MULTIPLIER) ^ (FileName != null ? FileName.GetHashCode() : 0)) * nHASHING_MULTIPLIER) ^
            (Data != null ? CSHelper.GetHashCode(Data) : 0)) * nHASHING_MULTIPLIER) ^ Version.GetHashCode()) * nHASHING_MULTIPLIER) ^
               Guid.GetHashCode());
      }
      #endregion Public methods


      #region Private methods
      /// <summary>
      /// Returns the version as string.
      /// </summary>
      /// <returns></returns>
      private string GetVersionAsString()
      {
         return m_wVersion.ToString("X4");
      }

      /// <summary>
      /// Sets version from the string.
      /// </summary>
      /// <param name="_sVersion"></param>
      private void SetVersionFromString(string _sVersion)
      {
         // Parsing is in hex without a "0x" prefix. A null or non-hex string throws, and values
         // above FFFF overflow, which aborts deserialization.
         m_wVersion = ushort.Parse(_sVersion, System.Globalization.NumberStyles.HexNumber);
      }

      /// <summary>
      /// Returns version without signal for downgrade.
      /// Downgrade means: highest bit is 1
      /// </summary>
      /// <param name="_wVersion"></param>
      /// <returns></returns>
      public static ushort GetVersionWithoutDowndateFlag(ushort _wVersion)
      {
         return (ushort)(_wVersion & wMASK_FW_VERSION);
      }

      /// <summary>
      /// Returns whether the version signals a downgrade.
      /// Downgrade means: highest bit is 1
      /// </summary>
      /// <param name="_wVersion"></param>
      /// <returns></returns>
      public static bool IsVersionForDowndate(ushort _wVersion)
      {
         return (_wVersion & wMASK_FLAG_DOWNDATE) == wMASK_FLAG_DOWNDATE;
      }

      /// <summary>
      /// Returns whether the version signals an update.
      /// Downgrade means: highest bit is 1
      /// </summary>
      /// <param name="_wVersion"></param>
      /// <returns></returns>
      public static bool IsVersionForUpdate(ushort _wVersion)
      {
         // Every version is exactly one of update or downdate.
         return !IsVersionForDowndate(_wVersion);
      }
      #endregion Private methods
   }
}
