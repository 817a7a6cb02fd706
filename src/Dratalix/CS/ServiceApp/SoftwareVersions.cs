using System;
using System.Collections.Generic;
using System.Xml.Serialization;


namespace Dratalix.CS.ServiceApp
{
   /// <summary>
   /// A list of software versions that refuses nulls and value-equal duplicates when filled through
   /// the ISoftwareVersions overloads.
   /// </summary>
   public class SoftwareVersions : List<SoftwareVersion>, ISoftwareVersions
   {
      #region Constants
      /// <summary>
      /// Constants for calculating hash codes.
      /// </summary>
      private const int nHASHING_BASE = 1430287;
      private const int nHASHING_MULTIPLIER = 7302013;
      #endregion Constants


      #region Properties
      #region ISoftwareVersions Member

      /// <summary>
      /// Returns whether the list is empty or not.
      /// </summary>
      public bool IsEmpty
      {
         get
         {
            return Count == 0;
         }
      }
      #endregion
      #endregion Properties


      #region Constructor/Destructor

      public SoftwareVersions()
      {
      }

      #endregion Constructor/Destructor


      #region Public methods
      /// <summary>
      /// Adds the software version.
      /// </summary>
      /// <param name="_softwareVersion"></param>
      /// <returns></returns>
      public bool Add(ISoftwareVersion _softwareVersion)
      {
         if (!IsSoftwareVersionValid(_softwareVersion))
         {
            return false;
         }

         bool fAdded = false;
         if (_softwareVersion is SoftwareVersion && !Contains(_softwareVersion))
         {
            // Contains compares by value, so a second entry with the same usage and version is
            // rejected and false is returned. An ISoftwareVersion that is not a SoftwareVersion
            // is rejected as well.
            base.Add(_softwareVersion as SoftwareVersion);
            fAdded = true;
         }

         return fAdded;
      }

      /// <summary>
      /// Removes the software version from the list.
      /// </summary>
      /// <param name="_softwareVersion"></param>
      /// <returns></returns>
      public bool Remove(ISoftwareVersion _softwareVersion)
      {
         if (!IsSoftwareVersionValid(_softwareVersion))
         {
            return false;
         }

         // This removes the first value-equal entry, because List.Remove uses
         // SoftwareVersion.Equals.
         return base.Remove(_softwareVersion as SoftwareVersion);
      }

      /// <summary>
      /// Returns whether the parameter is already in the list or not.
      /// </summary>
      /// <param name="_softwareVersion"></param>
      /// <returns></returns>
      public bool Contains(ISoftwareVersion _softwareVersion)
      {
         if (!IsSoftwareVersionValid(_softwareVersion))
         {
            return false;
         }

         bool fRes = false;
         foreach (SoftwareVersion sw in this)
         {
            if (sw.Equals(_softwareVersion))
            {
               fRes = true;
               break;
            }
         }

         return fRes;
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

         SoftwareVersions that = (SoftwareVersions)_obj;

         bool fAreEqual = true;
         // Lists of different length are never equal, even if one list holds duplicates of the
         // other's items.
         if (Count != that.Count)
         {
            fAreEqual = false;
         }
         else
         {
            // Order is ignored: every item only needs to appear somewhere in the other list. For
            // example, [A, B] equals [B, A].
            foreach (SoftwareVersion sw in this)
            {
               if (!that.Contains(sw))
               {
                  // item is NOT in other list -> NOT the same.
                  fAreEqual = false;
                  break;
               }
            }
         }

         return fAreEqual;
      }

      /// <summary>
      /// Returns hash code for the object.
      /// </summary>
      /// <returns>Hash code value for the object.</returns>
      public override int GetHashCode()
      {
         // An empty list always hashes to the base constant.
         int nRes = nHASHING_BASE;

         foreach (SoftwareVersion sw in this)
         {
            // The fold ignores order, so [A, B] and [B, A] hash the same, as they compare equal.
            nRes = unchecked(nRes + (sw.GetHashCode() * nHASHING_MULTIPLIER));
         }

         return nRes;
      }
      #endregion Public methods


      #region Private methods
      /// <summary>
      /// Returns whether the parameter is valid, i.e. the object is not null.
      /// </summary>
      /// <param name="_softwareVersion"></param>
      /// <returns></returns>
      private bool IsSoftwareVersionValid(ISoftwareVersion _softwareVersion)
      {
         bool fIsValid = true;
         if (_softwareVersion == null)
         {
            return false;
         }

         return fIsValid;
      }
      #endregion Private methods
   }
}
