using System;
using System.Xml.Serialization;


namespace Dratalix.CS.ServiceApp
{
   /// <summary>
   /// Represents a single software version - storing the usage and the version number.
   /// </summary>
   public class SoftwareVersion : ISoftwareVersion
   {
      #region Constants

      /// <summary>
      /// Default software version.
      /// </summary>
      public const string sDEFAULT_SOFTWARE_VERSION = "0.0.0";

      /// <summary>
      /// Constants for calculating hash codes.
      /// </summary>
      private const int nHASHING_BASE = 1430287;
      private const int nHASHING_MULTIPLIER = 7302013;
      #endregion Constants


      #region Members
      private string m_sUsage;
      private string m_sSoftwareVersion;
      #endregion Members


      #region Properties

      /// <summary>
      /// Returns the usage.
      /// </summary>
      [XmlElement("Usage")]
      public string InitUsage
      {
         // The Init* properties carry the setters the XmlSerializer needs, while the read-only
         // twins are the public API.
         get
         {
            return m_sUsage;
         }
         set
         {
            m_sUsage = value;
         }
      }

      /// <summary>
      /// Returns the usage.
      /// </summary>
      [XmlIgnore]
      public string Usage
      {
         get
         {
            return m_sUsage;
         }
      }

      /// <summary>
      /// Returns the software version.
      /// </summary>
      [XmlElement("SWVersion")]
      public string InitSWVersion
      {
         get
         {
            return m_sSoftwareVersion;
         }
         set
         {
            m_sSoftwareVersion = value;
         }
      }

      /// <summary>
      /// Returns the software version.
      /// </summary>
      [XmlIgnore]
      public string SWVersion
      {
         get
         {
            return m_sSoftwareVersion;
         }
      }
      #endregion Properties


      #region Constructor/Destructor

      /// <summary>
      /// Standard constructor
      /// </summary>
      public SoftwareVersion() :
         this("application", sDEFAULT_SOFTWARE_VERSION)
      {
      }


      /// <summary>
      /// Both arguments are stored as given, so null values are accepted here.
      /// </summary>
      public SoftwareVersion(string _sUsage, string _sSoftwareVersion)
      {
         m_sUsage = _sUsage;
         m_sSoftwareVersion = _sSoftwareVersion;
      }
      #endregion Constructor/Destructor


      #region Public methods

      /// <summary>
      /// Determines whether the specified object is equal to the current object.
      /// </summary>
      /// <param name="_obj"></param>
      /// <returns></returns>
      public override bool Equals(object _obj)
      {
         // Only the exact same runtime type compares equal; a subclass never equals a base
         // instance.
         if (_obj == null || !GetType().Equals(_obj.GetType()))
         {
            return false;
         }

         SoftwareVersion that = (SoftwareVersion)_obj;
         // Equality is by value on both strings, so two instances with the same usage and version
         // count as one entry in SoftwareVersions.
         return Usage == that.Usage &&
            SWVersion == that.SWVersion;
      }

      /// <summary>
      /// Returns hash code for the object.
      /// </summary>
      /// <returns>Hash code value for the object.</returns>
      public override int GetHashCode()
      {
         // Usage and SWVersion may be null; a null field hashes as zero, consistent with Equals,
         // which tolerates nulls. The unchecked product lets the constant fold without an overflow
         // error.
         return ((((unchecked(nHASHING_BASE * nHASHING_MULTIPLIER) ^ (Usage == null ? 0 : Usage.GetHashCode())) * nHASHING_MULTIPLIER) ^
            (SWVersion == null ? 0 : SWVersion.GetHashCode())));
      }
      #endregion Public methods
   }
}
