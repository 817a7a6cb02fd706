using System;
using System.Collections.Generic;

namespace Dratalix.CS.ServiceApp
{
    /// <summary>
    /// Class <c>ManufacturerIds</c> defines a collection for storing manufacturer ids.
    /// </summary>
    public class ManufacturerIds : List<ushort>, IManufacturerIds
    {
        #region properties
        /// <summary>
        /// <c>IsEmpty</c> gets a value indicating whether this <see cref="ManufacturerIds"/> collection is empty.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is empty; otherwise, <c>false</c>.
        /// </value>
        public bool IsEmpty { get { return (this.Count == 0); } }
        #endregion

        #region constructors/destructors
        /// <summary>
        /// <c>ManufacturerIds</c> is the default constructor.
        /// </summary>
        public ManufacturerIds() :
            base()
        {

        }
        #endregion

        #region members
        /// <summary>
        /// <c>Add</c> adds the manufacterer id to the list, if it is not already in the list.
        /// </summary>
        /// <param name="_wManufacturerId">Stores the manufacturer id, which is to be added.</param>
        /// <returns>true, if the manufacturer id is added, otherwise false</returns>
        public new bool Add(ushort _wManufacturerId)
        {
            // The values 0 and 0xFFFF are rejected, so they are never stored.
            if (!IsManufacturerIdValid(_wManufacturerId))
            {
                return false;
            }

            bool fRet = false;

            // Duplicates are not added; the list acts as an ordered set.
            if (!Contains(_wManufacturerId))
            {
                base.Add(_wManufacturerId);

                fRet = true;
            }

            return fRet;
        }

        /// <summary>
        /// <c>Remove</c> removes a manufacturer id from this <see cref="ManufacturerIds"/> collection.
        /// </summary>
        /// <param name="_wManufacturerId">Stores the manufacturer id, which is to be removed.</param>
        /// <returns>true, if the manufacturer id is removed, otherwise false</returns>
        public new bool Remove(ushort _wManufacturerId)
        {
            // Invalid ids report false without searching the list.
            if (!IsManufacturerIdValid(_wManufacturerId))
            {
                return false;
            }

            return (base.Remove(_wManufacturerId));
        }

        /// <summary>
        /// <c>Contains</c> indicates if the list contains the manufacturer id
        /// </summary>
        /// <param name="_wManufacturerId">Stores the manufacturer id, which is to be checked.</param>
        /// <returns>true, if the list contains the manufacturer id, otherwise false</returns>
        public new bool Contains(ushort _wManufacturerId)
        {
            // Returns false for 0 and 0xFFFF even if a base-class path had added them.
            if (!IsManufacturerIdValid(_wManufacturerId))
            {
                return false;
            }

            return (base.Contains(_wManufacturerId));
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
            // The exact runtime type must match, so subclasses never compare equal.
            if ((_obj == null) || !this.GetType().Equals(_obj.GetType()))
            {
                return false;
            }
            else
            {
                ManufacturerIds saList = (ManufacturerIds)_obj;

                bool fItemsEqual = true;

                // Together with the no-duplicates rule in Add, an equal count plus containment
                // means the same set in any order.
                if (this.Count != saList.Count)
                {
                    fItemsEqual = false;
                }
                else
                {
                    // The cost is quadratic: each Contains is a linear scan.
                    foreach (ushort wManufacturerId in this)
                    {
                        if (!saList.Contains(wManufacturerId))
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
            // The hash depends on order; {1,2} and {2,1} are Equals but can hash differently, so
            // avoid them as dictionary keys.
            int hash = nHASHING_BASE;

            foreach (ushort wManufacturerId in this)
            {
                // Multiplication binds tighter than XOR; the result wraps around without an
                // overflow check.
                hash = hash * nHASHING_MULTIPLIER ^ wManufacturerId.GetHashCode();
            }

            return hash;
        }
        #endregion

        #region internal members
        /// <summary>
        /// <c>nHASHING_BASE</c> stores the start value of the hash code.
        /// </summary>
        private const int nHASHING_BASE = 1430287;

        /// <summary>
        /// <c>nHASHING_MULTIPLIER</c> stores the multiplier of the hash code.
        /// </summary>
        private const int nHASHING_MULTIPLIER = 7302013;

        /// <summary>
        /// <c>nINVALID_MANUFACTURER_ID_1</c> stores the manufacturer id with value 0.
        /// </summary>
        private ushort nINVALID_MANUFACTURER_ID_1 = 0;

        /// <summary>
        /// <c>nINVALID_MANUFACTURER_ID_2</c> stores the manufacturer id with value 0xFF in all bytes.
        /// </summary>
        private ushort nINVALID_MANUFACTURER_ID_2 = 0xFFFF;

        /// <summary>
        /// <c>IsManufacturerIdValid</c> indicates if the manufacturer id is valid.
        /// </summary>
        /// <param name="_wManufacturerId">Stores the manufacturer id, which is to be checked.</param>
        /// <returns>true, if the manufacturer id is valid, otherwise false</returns>
        private bool IsManufacturerIdValid(ushort _wManufacturerId)
        {
            bool fValid = true;

            // Manufacturer id 0 is never valid.
            if (_wManufacturerId == nINVALID_MANUFACTURER_ID_1)
            {
                return false;
            }

            // Manufacturer id 0xFFFF is never valid.
            if (_wManufacturerId == nINVALID_MANUFACTURER_ID_2)
            {
                return false;
            }

            return fValid;
        }
        #endregion
    }
}
