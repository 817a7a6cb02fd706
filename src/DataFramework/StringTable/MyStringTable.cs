/*
 * Holds the user-facing message texts of the log import as static strings. Several are format
 * strings filled by string.Format with a path, file name, row number or detail text.
 */
using System;

namespace DataFramework.StringTable
{
  internal class MyStringTable
  {
    public static string sErrorInfoDirectoryIsEmpty = "Selected directory is empty!";
    public static string sErrorInfoDirectoryNotExists = "Selected directory does't exist!";
    public static string sErrorInfoFileNotExists = "Selected file does't exist!";
    public static string sErrorInfoInvalidDirectory = "Selected directory is invalid! (e.g. 'null' or empty)";
    public static string sErrorInfoInvalidFilePath = "Filepath is invalid! (e.g. 'null' or empty)";
    public static string sErrorInfoNoLogFilesFound = "No relevant log files found!";
    public static string sErrorInfoParseCsv = "Error while parsing the CSV file!";
    public static string sFormatDirectory = "Directory: \"{0}\"";
    public static string sFormatFilePath = "Filepath: \"{0}\"";
    public static string sProgressInfoImportLogDataFromFile = "Import log data from file \"{0}\".";

    public static string sData = "Data: [{0}]";
    /// <summary>
    /// The file and row texts both end in a line break, so messages built from them stack one per
    /// line when concatenated.
    /// </summary>
    public static string sErrorFoundInFile = "File \"{0}\":" + Environment.NewLine;
    public static string sErrorFoundInRow = "Error in row {0}: {1}" + Environment.NewLine;
    public static string sImportCanceled = "Import of file \"{0}\" has been canceled.";
    public static string sInvalidDataFound = "Invalid data found!";
  }
}
