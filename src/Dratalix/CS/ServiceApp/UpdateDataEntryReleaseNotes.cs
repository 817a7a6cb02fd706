using System;
using System.Xml.Serialization;


namespace Dratalix.CS.ServiceApp
{
   /// <summary>
   /// Part of the software version trunk.
   /// </summary>
   [XmlType("ReleaseNotes")]
   public class UpdateDataEntryReleaseNotes : UpdateDataEntryBase, IUpdateDataEntryReleaseNotes
   {
      #region Constants
      /// <summary>
      /// Value for release notes.
      /// </summary>
      public const string sFILE_TYPE = "R";

      /// <summary>
      /// Constants for calculating hash codes.
      /// </summary>
      private const int nHASHING_BASE = 1430287;
      private const int nHASHING_MULTIPLIER = 7302013;
      #endregion Constants


      #region Members
      /// <summary>
      /// Software version
      /// </summary>
      private string m_sSoftwareVersion;
      #endregion Members


      #region Properties
      #region IUpdateDataEntryReleaseNotes Member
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

      [XmlIgnore]
      public string SWVersion
      {
         get
         {
            return m_sSoftwareVersion;
         }
      }
      #endregion
      #endregion Properties


      #region Constructor/Destructor

      /// <summary>
      /// The parameterless constructor exists for XmlSerializer, and it also assigns a new Guid
      /// that a serialized Guid element overwrites.
      /// </summary>
      public UpdateDataEntryReleaseNotes()
         : this(string.Empty, wDEFAULT_VERSION, SoftwareVersion.sDEFAULT_SOFTWARE_VERSION, new byte[] { })
      {
      }

      /// <summary>
      /// Each new entry gets a fresh Guid unless one is passed, so otherwise identical entries
      /// differ in Guid.
      /// </summary>
      public UpdateDataEntryReleaseNotes(string _sFileName, ushort _wVersion, 
         string _sSoftwareVersion, byte[] _baFileData)
         : this(_sFileName, _wVersion, _sSoftwareVersion, _baFileData, Guid.NewGuid())
      {
      }

      public UpdateDataEntryReleaseNotes(string _sFileName, ushort _wVersion,
         string _sSoftwareVersion, byte[] _baFileData, Guid _guid)
         : base(_sFileName, _wVersion, _baFileData, _guid)
      {
         m_sSoftwareVersion = _sSoftwareVersion;
      }

      /// <summary>
      /// Determines whether the specified object is equal to the current object.
      /// </summary>
      /// <param name="_obj"></param>
      /// <returns></returns>
      public override bool Equals(object _obj)
      {
         if (_obj == null || !GetType().Equals(_obj.GetType()))
         {
            return false;
         }

         UpdateDataEntryReleaseNotes that = (UpdateDataEntryReleaseNotes)_obj;
         // base.Equals already checks the exact type; this adds only the software version string.
         return base.Equals(that) &&
            SWVersion == that.SWVersion;
      }

      /// <summary>
      /// Returns hash code for the object.
      /// </summary>
      /// <returns>Hash code value for the object.</returns>
      public override int GetHashCode()
      {
         // A null SWVersion contributes 0, so null and empty strings hash differently while
         // remaining unequal.
         return (((base.GetHashCode() * nHASHING_MULTIPLIER) ^ 
            (SWVersion != null ? SWVersion.GetHashCode() : 0)));
      }
      #endregion Constructor/Destructor
   }
}
