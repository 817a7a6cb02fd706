using System.Collections.Generic;
using System.Xml.Serialization;

namespace Dratalix.CS.ServiceApp
{
    /// <summary>
    /// Class <c>HardwareTypes</c> defines a collection for storing byte[] hardware types.
    /// </summary>
    public class HardwareTypes : List<byte[]>, IHardwareTypes
    {
        #region properties
        /// <summary>
        /// <c>IsEmpty</c> gets a value indicating whether this <see cref="HardwareTypes"/> collection is empty.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is empty; otherwise, <c>false</c>.
        /// </value>
        [XmlIgnore]
        public bool IsEmpty { get { return (this.Count == 0); } }
        #endregion

        #region constructors/destructors
        /// <summary>
        /// <c>HardwareTypes</c> is the default constructor.
        /// </summary>
        public HardwareTypes() :
            base()
        {

        }
        #endregion

        #region members
        /// <summary>
        /// <c>Add</c> adds the byte[] hardware type to the list, if it is not already in the list.
        /// </summary>
        /// <param name="_baHardwareType">Stores the byte[] hardware type, which is to be added.</param>
        /// <returns></returns>
        public new bool Add(byte[] _baHardwareType)
        {
            // Null or any length other than 6 bytes is rejected.
            if (!IsHardwareTypeValid(_baHardwareType))
            {
                return false;
            }

            bool fRet = false;

            // Duplicates are detected by content, not by reference.
            if (!Contains(_baHardwareType))
            {
                base.Add(_baHardwareType);

                fRet = true;
            }

            return fRet;
        }

        /// <summary>
        /// <c>Remove</c> removes a byte[] hardware type from this <see cref="HardwareTypes"/> collection.
        /// </summary>
        /// <param name="_baHardwareType">Stores the byte[] hardware type, which is to be removed.</param>
        /// <returns>True hardwareTypes removed</returns>
        public new bool Remove(byte[] _baHardwareType)
        {
            if (!IsHardwareTypeValid(_baHardwareType))
            {
                return false;
            }

            // Content is searched twice, here and in IndexOf; the check is redundant but harmless.
            if (!Contains(_baHardwareType))
            {
                return false;
            }
            int nIndex = IndexOf(_baHardwareType);
            bool fRemoved = false;
            if (nIndex != nINVALID_INDEX)
            {
                // Only the first match is removed; Add prevents duplicates anyway.
                RemoveAt(nIndex);
                fRemoved = true;
            }
            return fRemoved;
        }

        /// <summary>
        /// <c>Contains</c> indicates if the list contains the byte[] hardware type.
        /// </summary>
        /// <param name="_baHardwareType">Stores the byte[] hardware type, which is to be checked.</param>
        /// <returns></returns>
        public new bool Contains(byte[] _baHardwareType)
        {
            // An invalid array is never reported as contained.
            if (!IsHardwareTypeValid(_baHardwareType))
            {
                return false;
            }

            bool fRet = false;

            foreach (byte[] baHardwareType in this)
            {
                // The third argument's meaning is defined in CSHelper; the comparison is by
                // content.
                if (CSHelper.ArraysEqual(baHardwareType, _baHardwareType, false))
                {
                    fRet = true;
                    break;
                }
            }

            return fRet;
        }

        /// <summary>
        /// <c>Equals</c> overloads the Equals method for comparing the contents of this instance, not the references.
        /// /// </summary>
        /// <param name="_obj">The object.</param>
        /// <returns>
        ///   <c>true</c> if both contents are equal, otherwise <c>false</c>
        /// </returns>
        public override bool Equals(object _obj)
        {
            // Only the exact same type can compare equal.
            if ((_obj == null) || !this.GetType().Equals(_obj.GetType()))
            {
                return false;
            }
            else
            {
                HardwareTypes saList = (HardwareTypes)_obj;

                bool fItemsEqual = true;

                // Relies on Add having kept entries unique for the set comparison to hold.
                if (this.Count != saList.Count)
                {
                    fItemsEqual = false;
                }
                else
                {
                    // Each lookup is linear, so this is O(n²).
                    foreach (byte[] baHardwareType in this)
                    {
                        if (!saList.Contains(baHardwareType))
                        {
                            fItemsEqual = false;
                            break;
                        }
                    }
                }

                return fItemsEqual;
            }
        }

        /// <summary>
        /// <c>GetHashCode</c> serves as a hash function for a particular type.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // The hash depends on order, like in ManufacturerIds, so equal sets can hash
            // differently.
            int hash = nHASHING_BASE;

            foreach (byte[] baHardwareType in this)
            {
                // Array contents are hashed through CSHelper, not by reference.
                hash = hash * nHASHING_MULTIPLIER ^ CSHelper.GetHashCode(baHardwareType);
            }

            return hash;
        }
        #endregion

        #region internal members
        /// <summary>
        /// <c>nHARDWARE_TYPE_LENGTH</c> stores the length of the byte[] hardware type.
        /// </summary>
        private const int nHARDWARE_TYPE_LENGTH = 6;

        /// <summary>
        /// <c>nINVALID_INDEX</c> stores the value for an invalid index.
        /// </summary>
        private const int nINVALID_INDEX = -1;

        /// <summary>
        /// <c>nHASHING_BASE</c> stores the start value of the hash code.
        /// </summary>
        private const int nHASHING_BASE = 1430287;

        /// <summary>
        /// <c>nHASHING_MULTIPLIER</c> stores the multiplier of the hash code.
        /// </summary>
        private const int nHASHING_MULTIPLIER = 7302013;

        /// <summary>
        /// <c>IndexOf</c> searches the list for the byte[] hardware type and, if found, returns the index of the type in the list.
        /// </summary>
        /// <param name="_baHardwareType">Stores the byte[] hardware type, which is to be searched for.</param>
        /// <returns>the zero-based index of the first occurrence of the hardware type, if it is contained in the collection; -1 otherwise</returns>
        public int IndexOf(byte[] _baHardwareType)
        {
            // Invalid input returns -1 without scanning.
            if (!IsHardwareTypeValid(_baHardwareType))
            {
                return nINVALID_INDEX;
            }

            int nIndex = nINVALID_INDEX;

            // This is a linear content search, since byte arrays have no value equality.
            for (int i = 0; i < this.Count; ++i)
            {
                if (CSHelper.ArraysEqual(this[i], _baHardwareType, false))
                {
                    nIndex = i;
                    break;
                }
            }

            return nIndex;
        }

        /// <summary>
        /// <c>IsHardwareTypeValid</c> indicates if the byte[] hardware type is valid.
        /// </summary>
        /// <param name="_baHardwareType">Stores the byte[] hardware type, which is to be checked.</param>
        /// <returns></returns>
        private bool IsHardwareTypeValid(byte[] _baHardwareType)
        {
            bool fValid = true;

            // Null is treated as invalid rather than throwing.
            if (_baHardwareType == null)
            {
                return false;
            }

            // Only 6-byte arrays are valid hardware types.
            if (_baHardwareType.Length != nHARDWARE_TYPE_LENGTH)
            {
                return false;
            }

            return fValid;
        }
        #endregion
  }
}
