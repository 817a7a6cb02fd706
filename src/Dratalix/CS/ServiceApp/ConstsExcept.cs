/*
 * Holds composite format strings for exception messages, filled in with string.Format. Each public
 * format is a private prefix sentence followed by a bracketed detail with '{0}' and sometimes
 * '{1}' placeholders.
 */
namespace Dratalix.CS.ServiceApp
{
	public class ConstsExcept {
		/// <summary>
		/// A single dot, the same joint as the '{0}.{1}' form in the property messages below.
		/// </summary>
		public const string sPROPERTY_SEPARATOR = ".";

		/// <summary>
		/// These prefixes are private, so callers only see them through the public formats, which
		/// the compiler joins into single constants.
		/// </summary>
		private const string sARGUMENT_IS_NOT_VALID = "Argument is not valid.";
		private const string sARGUMENT_IS_OUT_OF_RANGE = "Argument is out of range.";
		public const string sFORMAT_ARGUMENT_EMPTY_EXCEPTION = sARGUMENT_IS_NOT_VALID + " ['{0}' must not be empty]";
		public const string sFORMAT_ARGUMENT_EQUALS_EXCEPTION = sARGUMENT_IS_NOT_VALID + " ['{0}' must not be '{1}']";
		public const string sFORMAT_ARGUMENT_FILE_NOT_EXISTS_EXCEPTION = sARGUMENT_IS_NOT_VALID + " [File '{0}' not exists!]";
		public const string sFORMAT_ARGUMENT_DIR_NOT_EXISTS_EXCEPTION = sARGUMENT_IS_NOT_VALID + " [Directory '{0}' not exists]";
		public const string sFORMAT_ARGUMENT_GREATER_THAN_EXCEPTION = sARGUMENT_IS_NOT_VALID + " [Invalid '{0}' must not be greater than '{1}']";
		public const string sFORMAT_ARGUMENT_NOT_SUPPORTED_EXCEPTION = sARGUMENT_IS_NOT_VALID + " ['{0}' not supported]";
		/// <summary>
		/// Example: formatting with "count" and 5 gives "Argument is out of range. [count = 5]".
		/// </summary>
		public const string sFORMAT_ARGUMENT_OUT_OF_RANGE_EXCEPTION = sARGUMENT_IS_OUT_OF_RANGE + " [{0} = {1}]";
		/// <summary>
		/// With an integral second argument such as 255, '{1:X4}' renders four uppercase hex
		/// digits, giving '0x00FF'.
		/// </summary>
		public const string sFORMAT_ARGUMENT_INVALID_USHORT_EXCEPTION = sARGUMENT_IS_NOT_VALID + " ['{0}' must not be '0x{1:X4}']";
		public const string sFORMAT_ARGUMENT_INVALID_CONTENT_EXCEPTION = sARGUMENT_IS_NOT_VALID + " ['{0}' has invalid content!]";
		public const string sFORMAT_ARGUMENT_NULL_OR_EMPTY_EXCEPTION = sARGUMENT_IS_NOT_VALID + " ['{0}' must not be 'null' or empty]";
		/// <summary>
		/// CSConfig's constructors format this with "_log" or "_config", giving "Argument is not
		/// valid. ['_log' must not be 'null']".
		/// </summary>
		public const string sFORMAT_ARGUMENT_NULL_EXCEPTION = sARGUMENT_IS_NOT_VALID + " ['{0}' must not be 'null']";

		private const string sINCORRECT_FUNCTION_CALL = "Incorrect function call.";
		private const string sINCORRECT_PROPERTY = "Incorrect property.";
		public const string sFORMAT_INVALID_OPERATION_NULL_EXCEPTION = sINCORRECT_FUNCTION_CALL + " ['{0}' is 'null', but it must be initialized before]";
		public const string sFORMAT_INVALID_OPERATION_EMPTY_EXCEPTION = sINCORRECT_FUNCTION_CALL + " ['{0}' is empty, but it must be initialized before]";
		/// <summary>
		/// Takes the owner as {0} and the property as {1}.
		/// </summary>
		public const string sFORMAT_INVALID_OPERATION_PROPERTY_NULL_EXCEPTION = sINCORRECT_PROPERTY + " ['{0}.{1}' is 'null', but it must be initialized before]";
		public const string sFORMAT_INVALID_OPERATION_PROPERTY_NULL_OR_EMPTY_EXCEPTION = sINCORRECT_PROPERTY + " ['{0}.{1}' is 'null' or empty, but it must be initialized before]";
	};
}
