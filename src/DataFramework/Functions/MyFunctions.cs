/*
 * Static helpers for file system paths: trimming one trailing backslash, telling whether a path
 * names an existing file, a directory or neither, and checking whether a directory has any
 * entries. IsDirectoryEmpty throws on null, empty or missing input, so callers check those cases
 * first, as the directory import does before calling it.
 */
using System;
using System.IO;

namespace DataFramework.Functions
{
  public class MyFunctions
  {
    #region Enums

    public enum PathType
    {
      None = 0,
      File,
      Directory
    }

    #endregion Enums

    #region Methods

    /// <summary>
    /// Removes at most one trailing backslash, so a path ending in two backslashes keeps one of
    /// them; forward slashes are left as they are, and null comes back as null.
    /// </summary>
    public static string RemoveTrailingBackslash(string _sPath)
    {
      string sPathRet = _sPath;

      if (null == _sPath)
      {
        return null;
      }

      if (sPathRet.EndsWith(@"\"))
      {
        sPathRet = sPathRet.Remove(sPathRet.Length - 1, 1);
      }

      return sPathRet;
    }

    /// <summary>
    /// The file check runs first. File.Exists and Directory.Exists return false for null or
    /// malformed paths instead of throwing, so such input yields None.
    /// </summary>
    public static PathType GetPathType(string _sPath)
    {
      if (File.Exists(_sPath))
      {
        return PathType.File;
      }

      if (Directory.Exists(_sPath))
      {
        return PathType.Directory;
      }

      return PathType.None;
    }

    /// <summary>
    /// Indicates whether the specified Directory is empty.
    /// </summary>
    /// <param name="_sDirectory">
    /// The directory to check.
    /// </param>
    /// <returns>
    /// True if directory is empty and otherwise false.
    /// </returns>
    public static bool IsDirectoryEmpty(string _sDirectory)
    {
      if (null == _sDirectory)
      {
        throw new ArgumentNullException(
            string.Format(
                "Argument is not valid. ['{0}' must not be 'null']",
                "_sDirectory"));
      }

      if (string.Empty == _sDirectory)
      {
        throw new ArgumentException(
            string.Format(
                "Argument is not valid. ['{0}' must not be empty]",
                "_sDirectory"));
      }

      if (!Directory.Exists(_sDirectory))
      {
        throw new ArgumentException(
            string.Format(
                "Argument is not valid. [Directory '{0}' not exists]",
                "_sDirectory"));
      }

      // Files and subdirectories both count as entries. Only the first entry is requested, so a
      // large directory is not listed in full.
      using (var dirContents = Directory.EnumerateFileSystemEntries(_sDirectory).GetEnumerator())
      {
        return !dirContents.MoveNext();
      }
    }

    #endregion Methods
  }
}
