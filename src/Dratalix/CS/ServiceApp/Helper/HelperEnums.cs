namespace Dratalix.CS.ServiceApp.Helper
{
	/// <summary>
	/// Validation state of a control; InProgress covers a check that is still running.
	/// </summary>
	public enum EnumControlState
	{
		Unknown,
		Valid,
		Invalid,
		InProgress
	}

	/// <summary>
	/// Numbering starts at 1, so 0 is not a valid unit.
	/// </summary>
	public enum EnumTimeDurationUnit
	{
		/// <summary>
		/// The seconds
		/// </summary>
		Seconds = 1,
		/// <summary>
		/// The minutes
		/// </summary>
		Minutes = 2,
		/// <summary>
		/// The hours
		/// </summary>
		Hours = 3,
	}

	public enum EnumTreeElementType
	{
		/// <summary>
		/// Kind of element that a tree view node represents.
		/// </summary>
		tetUnknown,
		tetRange,
		tetGA,
		tetArea,
		tetLine,
		tetDevice,
		tetBuildingElement,
		tetChannel,
		tetObject,
		tetFunction,
		tetCertificate,
		tetProperty,
		tetFolder
	}

	//enum for the grid columns of a tree view item
	public enum EnumTviGridColumnIndex
	{
		/// <summary>
		/// The numbering skips 4, so idxNodeText3 is column 5; a column added at 4 must keep these
		/// values.
		/// </summary>
		idxCheckBox = 0,
		idxNodeImage = 1,
		idxNodeText1 = 2,
		idxNodeText2 = 3,
		idxNodeText3 = 5,
		idxMarginLeft = 6,
		idxStateImage = 7,
		idxMarginRight = 8
	}
}
