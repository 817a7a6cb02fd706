/*
 * Aggregates the firmware download workers (check, download, firmware update, factory reset,
 * restart, unload, wait, S-record determination) and the device operations they use: property
 * checks, reachability, APDU length setup, update and reset, and reads and writes of the load
 * state control property. It also shows and handles debug messages.
 */
using Dratalix.CS.ServiceApp.Data;
using Dratalix.CS.ServiceApp.Events;
using DranoTra.Ets.Sdk.Network;
using DranoTra.Ets.Sdk.Project;
using System;
using System.Collections.Generic;

namespace Dratalix.CS.ServiceApp
{
	public interface IDownload : IHasBackgroundWorker, ICanShowDebugMsgData, ICanShowDebugMsgUpdateFileUsage, ICanHandleDebugMsg, ISRecordDataContainerMinimal
	{
		ICheckDevicesWorker CheckDevicesWorker { get; }
		IDownloadWorker DownloadWorker { get; }
		IUpdateFirmwareWorker UpdateFirmwareWorker { get; }
		IFactoryResetWorker FactoryResetWorker { get; }
		IRestartDevicesWorker RestartDevicesWorker { get; }
		IUnloadDevicesWorker UnloadDevicesWorker { get; }
		IWaitWorker WaitWorker { get; }
		IDetermineSRecordDataForDownloadWorker DetermineSRecordDataForDownloadWorker { get; }

		/// <summary>
		/// Returns success as bool and reports failure text through the ref string.
		/// </summary>
		bool SetMaxUsableApduLengthToDevice(IDeviceManagement _devMgmnt, int _nMaxUsableApduLengthApp, ref string _sError);
		bool CheckDeviceProperties(IDevice _device, IDeviceManagement _devMgmnt);
		bool CheckDeviceProperties(IDevice _device, IDeviceManagement _devMgmnt, bool _fVerifyHardwareType);
		bool CheckDeviceReachability(IDevice _device);
		void DetermineAndAddSRecordDataForDownload(ICSDevice _csDevice, ushort _wFirmwareVersion, IUpdateDataManager _updateDataManager, ref List<ICSDevice> _liDevicesToBeCommissioned, Func<bool> _fncDoCancel);
		bool DoResetToFactorySettings(ICSDevice _csDevice, int _nApduLength, byte _bUpdateObjectIndex);
		bool DoUpdate(ICSDevice _csDevice, int _nApduLength, byte _bUpdateObjectIndex, bool _fEtsCommissioning, bool _fIsDowndate);
		/// <summary>
		/// Read and write both return a byte; the write takes a load event byte, with an optional
		/// additional segment type and data that default to 0 and null.
		/// </summary>
		byte ReadPropertyLoadStateControl(IDeviceManagement _devMgmnt, byte _bObjectIndex);
		void UpdateObjectInfoOfDevice(ICSDevice _csDevice, IDeviceManagement _devMgmnt);
		byte WritePropertyLoadStateControl(IDeviceManagement _devMgmnt, byte _bObjectIndex, byte _bLoadEvent, byte _bAdditionalSegmentType = 0, byte[] _baAdditionalData = null);
	}
}
