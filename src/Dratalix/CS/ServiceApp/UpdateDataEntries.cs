using System;
using System.Collections.Generic;


namespace Dratalix.CS.ServiceApp
{
   /// <summary>
   /// Entries are stored as the abstract base so the serializer can emit the concrete entry types.
   /// </summary>
   public class UpdateDataEntries : List<UpdateDataEntryBase>, IUpdateDataEntries
   {
      #region Constants
      /// <summary>
      /// Constants for calculating hash codes.
      /// </summary>
      private const int nHASHING_BASE = 1430287;
      private const int nHASHING_MULTIPLIER = 7302013;
      #endregion Constants


      #region Properties
      #region IUpdateDataEntries Member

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

      public UpdateDataEntries()
      {
      }

      #endregion Constructor/Destructor


      #region Public methods
      /// <summary>
      /// Adds the data entry.
      /// </summary>
      /// <param name="_updateDataEntry"></param>
      /// <returns></returns>
      public bool Add(IUpdateDataEntry _updateDataEntry)
      {
         if (_updateDataEntry == null)
         {
            return false;
         }

         bool fAdded = false;
         // Duplicates are judged by each entry's Equals, meaning file name and version plus any
         // subclass fields. The Guid and Data are not part of it, so two entries differing only in
         // those count as duplicates.
         if (_updateDataEntry is UpdateDataEntryBase && !Contains(_updateDataEntry))
         {
            base.Add(_updateDataEntry as UpdateDataEntryBase);
            fAdded = true;
         }

         return fAdded;
      }

      /// <summary>
      /// Removes the data entry from the list.
      /// </summary>
      /// <param name="_updateDataEntry"></param>
      /// <returns></returns>
      public bool Remove(IUpdateDataEntry _updateDataEntry)
      {
         if (_updateDataEntry == null)
         {
            return false;
         }

         // A non-base implementation becomes null and removes nothing.
         return base.Remove(_updateDataEntry as UpdateDataEntryBase);
      }

      /// <summary>
      /// Returns whether the parameter is already in the list or not.
      /// </summary>
      /// <param name="_updateDataEntry"></param>
      /// <returns></returns>
      public bool Contains(IUpdateDataEntry _updateDataEntry)
      {
         if (_updateDataEntry == null)
         {
            return false;
         }

         bool fRes = false;
         foreach (UpdateDataEntryBase ude in this)
         {
            if (ude.Equals(_updateDataEntry))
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
      /// <param name="obj"></param>
      /// <returns></returns>
      public override bool Equals(object obj)
      {
         if (obj == null || !GetType().Equals(obj.GetType()))
         {
            return false;
         }

         UpdateDataEntries that = (UpdateDataEntries)obj;

         bool fAreEqual = true;
         if (Count != that.Count)
         {
            fAreEqual = false;
         }
         else
         {
            foreach (UpdateDataEntryBase ude in this)
            {
               if (!that.Contains(ude))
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
         int nRes = nHASHING_BASE;

         foreach (UpdateDataEntryBase ude in this)
         {
            // The fold ignores order, as Equals does; entry hashes include Data and Guid, so entries
            // that are equal can still hash differently.
            nRes = unchecked(nRes + (ude.GetHashCode() * nHASHING_MULTIPLIER));
         }

         return nRes;
      }
      #endregion Public methods
   }
}
