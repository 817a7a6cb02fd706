/*
 * Declares a store of S-record data keyed by device ID and usage. A minimal form adds, totals and
 * clears data, and a full form adds lookup, removal and size queries per device. Most per-device
 * queries come as overloads for both ICSDevice and IDevice, so callers can pass either device
 * type.
 */
using DranoTra.Ets.Sdk.Project;
using System;
using System.Collections.Generic;

namespace Dratalix.CS.ServiceApp
{
	/// <summary>
	/// Interface ISRecordDataContainerMinimal
	/// </summary>
	public interface ISRecordDataContainerMinimal
	{
		#region Functions

		/// <summary>
		/// Each entry carries its usage, interface object index, processing order, and ETS
		/// commissioning and downdate flags. The bool result reports whether the data was added.
		/// </summary>
		bool					AddSRecordData( byte [] _abData, string _sDeviceId, EnumUpdateFileUsage _eUsage, byte _bUpdateInterfaceObjectIndex, int _nProcessingOrder, bool _fEtsCommissioning, bool _fIsDowndate );
		ulong					GetTotalNumberOfSRecordDataBytes( Func<bool> _fncDoCancel = null );
		void					RemoveAllSRecordData();

		#endregion
	}

	/// <summary>
	/// Interface ISRecordDataContainer
	/// </summary>
	public interface ISRecordDataContainer : ISRecordDataContainerMinimal, ICanFireDebugMsgEvent
	{
		#region Functions

		/// <summary>
		/// The trailing flag, true by default, controls whether a device left without entries after
		/// removal is removed as well.
		/// </summary>
		void					RemoveSRecordDataByDeviceId( string _sDeviceId, EnumUpdateFileUsage _eUsage, bool _fRemoveDeviceWithNoSRecordEntries = true );

		CSSRecordEntry			GetSRecordEntryFromDevice( ICSDevice _csDevice, EnumUpdateFileUsage _eUsage );
		CSSRecordEntry			GetSRecordEntryFromDevice( IDevice _device, EnumUpdateFileUsage _eUsage );
		/// <summary>
		/// Pass true to get the entries ordered by their processing order.
		/// </summary>
		List<CSSRecordEntry>	GetSRecordEntriesFromDevice( ICSDevice _csDevice, bool _fSortByProcessingOrder = false );
		List<CSSRecordEntry>	GetSRecordEntriesFromDevice( IDevice _device, bool _fSortByProcessingOrder = false );

		bool					DeviceExists( ICSDevice _csDevice );
		bool					DeviceExists( IDevice _device );

		bool					DeviceHasSRecordEntries( ICSDevice _csDevice );
		bool					DeviceHasSRecordEntries( IDevice _device );

		/// <summary>
		/// Per-device byte totals are uint, while the container-wide total is ulong.
		/// </summary>
		uint					GetTotalNumberOfBytesForDevice( ICSDevice _csDevice );
		uint					GetTotalNumberOfBytesForDevice( IDevice _device );
		uint					GetTotalNumberOfBytesForDevice( string _sDeviceId );

		#endregion
	}
}
