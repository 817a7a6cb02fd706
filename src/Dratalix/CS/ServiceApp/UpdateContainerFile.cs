/*
 * Describes one file of an update container: the manufacturer IDs and hardware types it applies
 * to, a hardware version byte, and the update data entries it carries. Each part has an Init*
 * property that XmlSerializer reads and writes, and a matching [XmlIgnore] property that exposes
 * it to callers through its interface. The collection Init* properties have no setter, so
 * deserialization fills the lists the constructor already created. Equals and GetHashCode combine
 * all four parts, Clear empties them in place, and ToString builds a one-line summary.
 */
using System;
using System.Xml.Serialization;


namespace Dratalix.CS.ServiceApp
{
   /// <summary>
   /// One file within the container contains this information.
   /// </summary>
   public class UpdateContainerFile : IUpdateContainerFile
   {
      #region Constants
      /// <summary>
      /// Constants for calculating hash codes.
      /// </summary>
      private const int nHASHING_BASE = 1430287;
      private const int nHASHING_MULTIPLIER = 7302013;
      #endregion Constants


      #region Members
      private ManufacturerIds m_manufacturerIds;
      private byte m_bHardwareVersion;
      private HardwareTypes m_hardwareTypes;
      private UpdateDataEntries m_updateDataEntries;
      #endregion Members


      #region Properties
      #region IUpdateContainerFile Member

      /// <summary>
      /// Returns all manufacturer IDs for the hardware type.
      /// </summary>
      [XmlArray("Manufacturers")]
      [XmlArrayItem("Manufacturer")]
      public ManufacturerIds InitManufacturerIds
      {
         get
         {
            return m_manufacturerIds;
         }
      }

      [XmlIgnore]
      public IManufacturerIds ManufacturerIds
      {
         get
         {
            return m_manufacturerIds;
         }
      }

      /// <summary>
      /// Returns version of the current hardware.
      /// </summary>
      [XmlElement("HardwareVersion")]
      public byte InitHardwareVersion
      {
         get
         {
            return m_bHardwareVersion;
         }
         set
         {
            m_bHardwareVersion = value;
         }
      }

      [XmlIgnore]
      public byte HardwareVersion
      {
         get
         {
            return m_bHardwareVersion;
         }
      }

      /// <summary>
      /// With DataType "hexBinary", each byte[] hardware type is written as hex text inside its own
      /// HardwareType element.
      /// </summary>
      [XmlArray("HardwareTypes")]
      [XmlArrayItem("HardwareType", DataType = "hexBinary")]
      public HardwareTypes InitHardwareTypes
      {
         get
         {
            return m_hardwareTypes;
         }
      }
      [XmlIgnore]
      public IHardwareTypes HardwareTypes
      {
         get
         {
            return m_hardwareTypes;
         }
      }

      [XmlArray("UpdateDataEntries")]
      [XmlArrayItem("UpdateDataEntry")]
      public UpdateDataEntries InitUpdateDataEntries
      {
         get
         {
            return m_updateDataEntries;
         }
      }
      [XmlIgnore]
      public IUpdateDataEntries UpdateDataEntries
      {
         get
         {
            return m_updateDataEntries;
         }
      }
      #endregion
      #endregion Properties


      #region Constructor/Destructor
      /// <summary>
      /// XmlSerializer needs this parameterless constructor; the chain gives it empty collections
      /// for the getter-only list properties to fill.
      /// </summary>
      public UpdateContainerFile()
         : this(0)
      {
      }

      public UpdateContainerFile(byte _bHardwareVersion)
         : this(new ManufacturerIds(), _bHardwareVersion, new HardwareTypes())
      {
      }

      /// <summary>
      /// Throws ArgumentNullException for null collections. A zero hardware version is allowed.
      /// </summary>
      public UpdateContainerFile(IManufacturerIds _manufacturerIds, byte _bHardwareVersion, IHardwareTypes _hardwareTypes)
      {
         if (_manufacturerIds == null)
         {
            throw new ArgumentNullException(string.Format(
               "Argument is not valid. ['{0}' must not be 'null']", "_manufacturerIds"));
         }
         if (_hardwareTypes == null)
         {
            throw new ArgumentNullException(string.Format(
               "Argument is not valid. ['{0}' must not be 'null']", "_hardwareTypes"));
         }

         // The field keeps the caller's collection instance, so later changes the caller makes to
         // it show up in this file.
         m_manufacturerIds = _manufacturerIds as ManufacturerIds;
         m_bHardwareVersion = _bHardwareVersion;
         m_hardwareTypes = _hardwareTypes as HardwareTypes;
         // Entries always start empty and are added afterwards through the UpdateDataEntries
         // collection.
         m_updateDataEntries = new UpdateDataEntries();
      }
      #endregion Constructor/Destructor


      #region Public methods

      /// <summary>
      /// The collections are emptied rather than replaced, so references already taken from the
      /// properties stay valid and now see empty lists.
      /// </summary>
      public void Clear()
      {
         m_manufacturerIds.Clear();
         m_bHardwareVersion = 0;
         m_hardwareTypes.Clear();
         m_updateDataEntries.Clear();
      }

      /// <summary>
      /// Determines whether the specified object is equal to the current object.
      /// </summary>
      /// <param name="obj"></param>
      /// <returns></returns>
      public override bool Equals(object obj)
      {
         if (obj == null || !GetType().Equals(obj.GetType()))
         {
            return false;
         }

         UpdateContainerFile that = (UpdateContainerFile)obj;
         // The other object's values are read through its interface properties. UpdateDataEntries
         // compares without regard to order.
         return m_manufacturerIds.Equals(that.ManufacturerIds) &&
            m_bHardwareVersion == that.HardwareVersion &&
            m_hardwareTypes.Equals(that.HardwareTypes) &&
            m_updateDataEntries.Equals(that.UpdateDataEntries);
      }

      /// <summary>
      /// Returns hash code for the object.
      /// </summary>
      /// <returns>Hash code value for the object.</returns>
      public override int GetHashCode()
      {
         // Folds the four parts in a fixed order as ((h ^ part) * multiplier), so swapping two
         // parts' values changes the result. Only the constant product is marked unchecked.
         return ((((((((unchecked(nHASHING_BASE * nHASHING_MULTIPLIER) ^ m_manufacturerIds.GetHashCode()) * nHASHING_MULTIPLIER) ^
            m_bHardwareVersion.GetHashCode()) * nHASHING_MULTIPLIER) ^ m_hardwareTypes.GetHashCode()) * nHASHING_MULTIPLIER) ^
               m_updateDataEntries.GetHashCode()));
      }

      /// <summary>
      /// Example: IDs 1 and 2, hardware version 3, no hardware types, one app entry of version
      /// 0x0102 gives "Manufacturer IDs: [1 2]; HW Vers.: 3; Hardware Types: []; App Vers.: 0102;".
      /// </summary>
      public override string ToString()
      {
         string sRes = string.Empty;

         string sFormat;
         string sNext;

         #region Format string for manufacturer IDs
         sFormat = "Manufacturer IDs: [{0}]; ";
         sNext = string.Empty;
         foreach (ushort wManufacturerID in m_manufacturerIds)
         {
            sNext += wManufacturerID.ToString() + " ";
         }
         // Removes the trailing space; an empty list yields "[]".
         sNext = sNext.Trim();
         sRes += string.Format(sFormat, sNext);
         #endregion Format string for manufacturer IDs

         #region Format string for hardware version
         sRes += string.Format("HW Vers.: {0}", m_bHardwareVersion) + "; ";
         #endregion Format string for hardware version

         #region Format string for hardware type
         sFormat = "Hardware Types: [{0}]; ";
         sNext = string.Empty;
         foreach (byte[] baHardwareType in m_hardwareTypes)
         {
            sNext += CSHelper.ConvertByteArrayToHexString(baHardwareType) + " ";
         }
         sNext = sNext.Trim();
         sRes += string.Format(sFormat, sNext);
         #endregion Format string for hardware type

         #region Update data entries
         foreach (IUpdateDataEntry updateDataEntry in m_updateDataEntries)
         {
            // Only app and updater entries are listed. Other entry types, such as release notes,
            // add nothing.
            if (updateDataEntry is IUpdateDataEntrySoftwareApp)
            {
               sRes += string.Format("App Vers.: {0:X04}", updateDataEntry.Version) + "; ";
            }
            else if (updateDataEntry is IUpdateDataEntrySoftwareUpdater)
            {
               sRes += string.Format("Upd Vers.: {0:X04}", updateDataEntry.Version) + "; ";
            }
         }
         // Drops the space after the last "; ", so the result ends with ";".
         sRes = sRes.Trim();
         #endregion Update data entries

         return sRes;
      }
      #endregion Public methods
   }
}
