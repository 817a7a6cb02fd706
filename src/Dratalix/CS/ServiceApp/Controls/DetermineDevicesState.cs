namespace Dratalix.CS.ServiceApp.Controls
{
	//Enum for defining finished states
	public enum EnumFinishedState
	{
		/// <summary>
		/// Default value, before any result is known.
		/// </summary>
		Unknown,
		OK,
		Error,
		Canceled
	}

	//Enum for defining info strings depending on state
	public enum EnumUpdateInfo
	{
		/// <summary>
		/// Info texts chosen according to device and selection state.
		/// </summary>
		NoIndividualAddress,
		NoUpdateFiles,
		CheckDeviceStatus,
		CheckDevicesStatus,
		SelectDevice
	}

	//Enum for defining download ready states
	public enum EnumDLReadyState
	{
		Unknown,
		DownloadOK,
		DownloadError,
		DownloadCancel
	}

	//Enum for defining sort types
	public enum EnumSortType
	{
		/// <summary>
		/// Default, no sorting.
		/// </summary>
		None,
		IndividualAddress,
		Description
	}
}
