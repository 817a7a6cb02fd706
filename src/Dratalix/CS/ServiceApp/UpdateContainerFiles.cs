using System;
using System.Collections.Generic;


namespace Dratalix.CS.ServiceApp
{
   /// <summary>
   /// Adding rejects nulls and duplicates that are equal under UpdateContainerFile.Equals.
   /// </summary>
   public class UpdateContainerFiles : List<UpdateContainerFile>, IUpdateContainerFiles
   {
      #region Constants
      /// <summary>
      /// Constants for calculating hash codes.
      /// </summary>
      private const int nHASHING_BASE = 1430287;
      private const int nHASHING_MULTIPLIER = 7302013;
      #endregion Constants


      #region Properties
      #region IUpdateContainerFiles Member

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

      public UpdateContainerFiles()
      {
      }
      #endregion Constructor/Destructor


      #region Public methods
      /// <summary>
      /// Adds the data.
      /// </summary>
      /// <param name="_file"></param>
      /// <returns></returns>
      public bool Add(IUpdateContainerFile _file)
      {
         if (_file == null)
         {
            return false;
         }

         bool fAdded = false;
         if (_file is UpdateContainerFile && !Contains(_file))
         {
            base.Add(_file as UpdateContainerFile);
            fAdded = true;
         }

         return fAdded;
      }

      /// <summary>
      /// Removes the file from the list.
      /// </summary>
      /// <param name="_file"></param>
      /// <returns></returns>
      public bool Remove(IUpdateContainerFile _file)
      {
         if (_file == null)
         {
            return false;
         }

         // This removes the first file that is value-equal, not necessarily the same instance.
         return base.Remove(_file as UpdateContainerFile);
      }

      /// <summary>
      /// Returns whether the parameter is already in the list or not.
      /// </summary>
      /// <param name="_file"></param>
      /// <returns></returns>
      public bool Contains(IUpdateContainerFile _file)
      {
         // List.Contains uses the value equality of UpdateContainerFile. A non-concrete argument
         // becomes null and always yields false, because null entries are never added.
         return base.Contains(_file as UpdateContainerFile);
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

         UpdateContainerFiles that = (UpdateContainerFiles)_obj;

         bool fAreEqual = true;
         // Lists of different length are never equal, even if one list holds duplicates of the
         // other's items.
         if (Count != that.Count)
         {
            fAreEqual = false;
         }
         else
         {
            // Membership is tested per item, so order is ignored in equality and in
            // GetHashCode.
            foreach (UpdateContainerFile ucFile in this)
            {
               if (!that.Contains(ucFile))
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

         foreach (UpdateContainerFile ucFile in this)
         {
            nRes = unchecked(nRes + ucFile.GetHashCode() * nHASHING_MULTIPLIER);
         }

         return nRes;
      }
      #endregion Public methods
   }
}
