/*
 * Models an application entry in an update container. It adds to the shared software entry a
 * category, an optional ETS commissioning flag, an optional schema version and an activation
 * duration. Each value has an XML-mapped Init* property and a read-only [XmlIgnore] property. The
 * nullable schema version goes to XML as four hex digits, with FFFF standing for "no value" in
 * both directions. Equals and GetHashCode extend the base results with these four fields.
 */
using System;
using System.Xml.Serialization;


namespace Dratalix.CS.ServiceApp
{
   /// <summary>
   /// Part of the software version trunk.
   /// </summary>
   [XmlType("App")]
   public class UpdateDataEntrySoftwareApp : UpdateDataEntrySoftwareBase, IUpdateDataEntrySoftwareApp
   {
      #region Constants
      /// <summary>
      /// Value for application.
      /// </summary>
      private const string sFILE_TYPE = "F";

      /// <summary>
      /// Evaluates to "FFFF". The initializer can use the constant declared below it because
      /// constants are fixed at compile time.
      /// </summary>
      private readonly string sINVALID_SCHEMA_VERSION = Convert.ToString(wINVALID_SCHEMA_VERSION, 16).ToUpper();

      /// <summary>
      /// Marker for an absent schema version in the XML text. Because of it, a real schema version
      /// of 0xFFFF cannot be represented.
      /// </summary>
      private const ushort wINVALID_SCHEMA_VERSION = 0xFFFF;

      /// <summary>
      /// Constants for calculating hash codes.
      /// </summary>
      private const int nHASHING_MULTIPLIER = 7302013;
      #endregion Constants


      #region Members
      /// <summary>
      /// Category.
      /// </summary>
      private EnumCategory m_eCategory;

      /// <summary>
      /// Check with ETS Commissioning commands for downdates.
      /// </summary>
      private bool? m_fnEtsCommissioning;

      /// <summary>
      /// Value of the register DE_SchemaVersion on the DUT.
      /// </summary>
      private ushort? m_wnSchemaVersion;

      /// <summary>
      /// Work time for application incl. unloading and loading routine(s), if required.
      /// </summary>
      private int m_nActivationDuration;
      #endregion Members


      #region Properties
      #region IUpdateDataEntrySoftwareApp Member

      [XmlElement("Category")]
      public EnumCategory InitCategory
      {
         get
         {
            return m_eCategory;
         }
         set
         {
            m_eCategory = value;
         }
      }

      [XmlIgnore]
      public EnumCategory Category
      {
         get
         {
            return m_eCategory;
         }
      }

      [XmlElement("EtsCommissioning")]
      public bool? InitEtsCommissioning
      {
         get
         {
            return m_fnEtsCommissioning;
         }
         set
         {
            m_fnEtsCommissioning = value;
         }
      }

      [XmlIgnore]
      public bool? EtsCommissioning
      {
         get
         {
            return m_fnEtsCommissioning;
         }
      }

      [XmlElement("SchemaVersion")]
      public string InitSchemaVersion
      {
         get
         {
            return GetSchemaVersionAsString();
         }
         set
         {
            SetSchemaVersionFromString(value);
         }
      }

      [XmlIgnore]
      public ushort? SchemaVersion
      {
         get
         {
            return m_wnSchemaVersion;
         }
      }

      [XmlElement("ActivationDuration")]
      public int InitActivationDuration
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

      [XmlIgnore]
      public int ActivationDuration
      {
         get
         {
            return m_nActivationDuration;
         }
      }
      #endregion
      #endregion Properties


      #region Constructor/Destructor
      /// <summary>
      /// Standard constructor
      /// </summary>
      public UpdateDataEntrySoftwareApp() :
         this(string.Empty, wDEFAULT_VERSION, ConstsIntObj.bINTERFACE_OBJECT_INDEX_INVALID, ConstsIntObj.wINTERFACE_OBJECT_TYPE_INVALID, EnumCategory.None,
         0, null, null, -1, new SoftwareVersions(), new byte[] { })
      {
      }

      /// <summary>
      /// Each call creates a fresh Guid, so two entries built from the same arguments still carry
      /// different Guids.
      /// </summary>
      public UpdateDataEntrySoftwareApp(string _sFileName, ushort _wVersion, 
         byte _bInterfaceObjectIndex, ushort _wInterfaceObjectType, 
         EnumCategory _eCategory, int _nProcessingOrder, bool? _fnEtsCommissioning, 
         ushort? _wnSchemaVersion, int _nActivationDuration, ISoftwareVersions _softwareVersions, 
         byte[] _baFileData)
         : this(_sFileName, _wVersion, _bInterfaceObjectIndex, _wInterfaceObjectType, _eCategory, 
         _nProcessingOrder, _fnEtsCommissioning, _wnSchemaVersion, _nActivationDuration, _softwareVersions,
         _baFileData, Guid.NewGuid())
      {
      }

      /// <summary>
      /// The interface object index and type, processing order, software versions, data and Guid go
      /// to the base class; this class stores only the four app-specific values.
      /// </summary>
      public UpdateDataEntrySoftwareApp(string _sFileName, ushort _wVersion,
         byte _bInterfaceObjectIndex, ushort _wInterfaceObjectType,
         EnumCategory _eCategory, int _nProcessingOrder, bool? _fnEtsCommissioning,
         ushort? _wnSchemaVersion, int _nActivationDuration, ISoftwareVersions _softwareVersions,
         byte[] _baFileData, Guid _guid)
         : base(_sFileName, _wVersion, _bInterfaceObjectIndex, _wInterfaceObjectType, 
         _nProcessingOrder, _softwareVersions, _baFileData, _guid)
      {
         m_eCategory = _eCategory;
         m_fnEtsCommissioning = _fnEtsCommissioning;
         m_wnSchemaVersion = _wnSchemaVersion;
         m_nActivationDuration = _nActivationDuration;
      }

      /// <summary>
      /// Determines whether the specified object is equal to the current object.
      /// </summary>
      /// <param name="_obj"></param>
      /// <returns></returns>
      public override bool Equals(object _obj)
      {
         // Requires the exact runtime type, so an app entry never equals an entry of another
         // subtype, even with the same file name and version.
         if (_obj == null || !GetType().Equals(_obj.GetType()))
         {
            return false;
         }

         UpdateDataEntrySoftwareApp that = (UpdateDataEntrySoftwareApp)_obj;

         // The nullable comparisons treat two nulls as equal and a null against any value as
         // unequal.
         return base.Equals(that) &&
            Category == that.Category &&
            EtsCommissioning == that.EtsCommissioning &&
            SchemaVersion == that.SchemaVersion &&
            ActivationDuration == that.ActivationDuration;
      }

      /// <summary>
      /// Returns hash code for the object.
      /// </summary>
      /// <returns>Hash code value for the object.</returns>
      public override int GetHashCode()
      {
         // Multiplication binds tighter than ^, so the last term has the same form as the others.
         // A missing flag or schema version contributes 0, and a present one contributes the hash
         // of its value.
         return ((((((base.GetHashCode() * nHASHING_MULTIPLIER) ^ Category.GetHashCode()) * nHASHING_MULTIPLIER) ^
            (EtsCommissioning.HasValue ? EtsCommissioning.GetHashCode() : 0)) * nHASHING_MULTIPLIER) ^ 
               (SchemaVersion.HasValue ? SchemaVersion.GetHashCode() : 0)) * nHASHING_MULTIPLIER ^ ActivationDuration.GetHashCode();
      }
      #endregion Public methods


      #region Private methods
      /// <summary>
      /// Returns the schema version as string.
      /// </summary>
      /// <returns></returns>
      private string GetSchemaVersionAsString()
      {
         string sRes;

         // Starts from the sentinel so that a missing value serializes as "FFFF"; for example,
         // 0x12 becomes "0012".
         sRes = wINVALID_SCHEMA_VERSION.ToString("X4");
         if (m_wnSchemaVersion.HasValue)
         {
            sRes = m_wnSchemaVersion.Value.ToString("X4");
         }

         return sRes;
      }

      /// <summary>
      /// Sets the schema version from the string.
      /// </summary>
      /// <param name="_sSchemaVersion"></param>
      private void SetSchemaVersionFromString(string _sSchemaVersion)
      {
         ushort wSchemaVersion;

         // Parses hex digits without a "0x" prefix, for example "0012" gives 18. Null input throws
         // ArgumentNullException, non-hex text throws FormatException, and more than four
         // significant digits throws OverflowException.
         wSchemaVersion = ushort.Parse(_sSchemaVersion, System.Globalization.NumberStyles.HexNumber);
         // Turns the "FFFF" written for a missing value back into null, so an absent schema
         // version survives a serialize and deserialize round trip.
         if (wSchemaVersion == wINVALID_SCHEMA_VERSION)
         {
            m_wnSchemaVersion = null;
            return;
         }

         m_wnSchemaVersion = wSchemaVersion;
      }
      #endregion Private methods
   }
}
