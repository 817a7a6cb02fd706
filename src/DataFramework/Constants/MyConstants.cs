/*
 * Shared string constants for a space and for square brackets, used to build bracketed text.
 */
namespace DataFramework.Constants
{
  internal class MyConstants
  {
    #region Constants

    public const string sSPACE = " ";
    public const string sBRACKET_SQUARE_OPENING = "[";
    public const string sBRACKET_SQUARE_SPACE_OPENING = " [";
    public const string sBRACKET_SQUARE_CLOSING = "]";

    #endregion Constants
  }
}
