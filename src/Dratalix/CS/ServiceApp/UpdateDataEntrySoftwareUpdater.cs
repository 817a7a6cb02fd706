using System;
using System.Xml.Serialization;

namespace Dratalix.CS.ServiceApp
{
    /// <summary>
    /// Update data entry of an updater software.
    /// </summary>
    [XmlType("Updater")]
    public class UpdateDataEntrySoftwareUpdater : UpdateDataEntrySoftwareBase, IUpdateDataEntrySoftwareUpdater, IUpdateDataEntrySoftware, IUpdateDataEntry
    {
        /// <summary>
        /// The file-type marker "U" sets updater entries apart from other software entries.
        /// </summary>
        private const string sFILE_TYPE = "U";

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateDataEntrySoftwareUpdater" /> class.
        /// </summary>
        public UpdateDataEntrySoftwareUpdater() : this(string.Empty, wDEFAULT_VERSION, ConstsIntObj.bINTERFACE_OBJECT_INDEX_INVALID, ConstsIntObj.wINTERFACE_OBJECT_TYPE_INVALID, 0, new SoftwareVersions(), new byte[0]) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateDataEntrySoftwareUpdater" /> class.
        /// </summary>
        /// <param name="_sFileName">The file name.</param>
        /// <param name="_wVersion">The version.</param>
        /// <param name="_bInterfaceObjectIndex">The interface object index.</param>
        /// <param name="_wInterfaceObjectType">The interface object type.</param>
        /// <param name="_nProcessingOrder">The processing order.</param>
        /// <param name="_softwareVersions">The software versions.</param>
        /// <param name="_baFileData">The file data.</param>
        public UpdateDataEntrySoftwareUpdater(string _sFileName, ushort _wVersion, byte _bInterfaceObjectIndex, ushort _wInterfaceObjectType, int _nProcessingOrder, ISoftwareVersions _softwareVersions, byte[] _baFileData)
            : this(_sFileName, _wVersion, _bInterfaceObjectIndex, _wInterfaceObjectType, _nProcessingOrder, _softwareVersions, _baFileData, Guid.NewGuid())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateDataEntrySoftwareUpdater" /> class.
        /// </summary>
        /// <param name="_sFileName">The file name.</param>
        /// <param name="_wVersion">The version.</param>
        /// <param name="_bInterfaceObjectIndex">The interface object index.</param>
        /// <param name="_wInterfaceObjectType">The interface object type.</param>
        /// <param name="_nProcessingOrder">The processing order.</param>
        /// <param name="_softwareVersions">The software versions.</param>
        /// <param name="_baFileData">The file data.</param>
        /// <param name="_guid">The GUID.</param>
        public UpdateDataEntrySoftwareUpdater(string _sFileName, ushort _wVersion, byte _bInterfaceObjectIndex, ushort _wInterfaceObjectType, int _nProcessingOrder, ISoftwareVersions _softwareVersions, byte[] _baFileData, Guid _guid)
            : base(_sFileName, _wVersion, _bInterfaceObjectIndex, _wInterfaceObjectType, _nProcessingOrder, _softwareVersions, _baFileData, _guid)
        {
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="_obj">The object to compare with the current object.</param>
        /// <returns>
        /// True if the specified object is equal to the current object, otherwise false.
        /// </returns>
        /// <remarks>
        /// The <see cref="Equals(System.Object)" /> method is overridden to determine the object content equality.
        /// </remarks>
        public override bool Equals(object _obj)
        {
            // This repeats the base exact-type check, so only another Updater can compare equal.
            // All field comparison is left to the base.
            if ((_obj == null) || (!this.GetType().Equals(_obj.GetType())))
            {
                return false;
            }

            UpdateDataEntrySoftwareUpdater objCompare = (UpdateDataEntrySoftwareUpdater)_obj;

            return base.Equals(objCompare);
        }

        /// <summary>
        /// Gets the hash code.
        /// </summary>
        /// <returns>The hash code.</returns>
        /// <remarks>
        /// The <see cref="GetHashCode()" /> method is overridden according to the <see cref="Equals(object)" /> method.
        /// </remarks>
        public override int GetHashCode()
        {
            // No fields are added here, so the base hash stays consistent with the Equals above.
            return base.GetHashCode();
        }
    }
}
