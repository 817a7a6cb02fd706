/*
 * Front end over the device cache: it receives ETS devices, loads them into the cache in the
 * background or synchronously, filtered by supported hardware types per manufacturer, and answers
 * queries about cached, selected and stated devices. Change, load-progress and load-completion
 * events surface the cache's activity.
 */
using Dratalix.CS.ServiceApp.Events;
using DranoTra.Ets.Sdk.Project;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Dratalix.CS.ServiceApp
{
	public interface IDeviceManager : IHasBackgroundWorker, ICanFireDebugMsgEvent
	{
		IDevicesCache DevicesCache { get; }

		/// <summary>
		/// Write-only: devices are pushed in here, while reads go through the cache or
		/// GetAllDevicesFromEts.
		/// </summary>
		IEnumerable<IDevice> Devices { set; }

		event EventHandler<NotifyCollectionChangedEventArgs> DeviceCollectionChanged;
		event EventHandler<NotifyCollectionChangedEventArgs> DevicesCacheChanged;
		event EventHandler<RunWorkerCompletedEventArgs> DeviceCacheLoadDevicesCompleteEvent;
		event EventHandler<ProgressChangedEventArgs> DeviceCacheLoadDevicesProgressChangedEvent;

		int DetermineMaxUsableApduLengthToDevice(IDevice _device);
		/// <summary>
		/// The dictionary maps a ushort key to a set of ulong hardware types, the same width as
		/// IDeviceInfo.HardwareTypeAsLong.
		/// </summary>
		void DoLoadDevicesFromEtsProject(Dictionary<ushort, HashSet<ulong>> _dicSupportedHWTypesForManufacturer);
		/// <summary>
		/// The sync variant reports progress through a callback taking an int and an object, as
		/// ReportProgress does, which returns bool; the method itself returns bool.
		/// </summary>
		bool DoLoadDevicesFromEtsProjectSync(Dictionary<ushort, HashSet<ulong>> _dicSupportedHWTypesForManufacturer, Func<int, object, bool> _fncReportProgress);
		IEnumerable<IDevice> GetAllDevicesFromEts();
		ICSDevice GetDeviceFromCache(string _sId);

		Dictionary<string, ICSDevice>.ValueCollection GetDevicesFromCache();
		/// <summary>
		/// Fills both lists passed by ref and returns an int count, filtered by selection, state
		/// and optionally individual address.
		/// </summary>
		int GetDevicesFromCache(ref List<IDevice> _liDevices, ref List<ICSDevice> _liCSDevices, bool _fCheckIndividualAddress, bool? _fnIsSelected, EnumDeviceState? _enStates);
		List<ICSDevice> GetListOfCachedDevices();
		int GetSelectedDevicesFromCache(ref List<ICSDevice> _liSelectedDevices);
		int GetSelectedDevicesFromCache(ref List<ICSDevice> _liSelectedDevices, EnumDeviceState? _enStates);
		int GetSelectedDevicesWithStateFromCache(ref List<ICSDevice> _liSelectedDevicesWithState);
		int CountSelectedDevicesInCache();
		bool HasDevice();
		bool HasDeviceWithStateExceptUnknown();
		bool HasDeviceWithUpdateFile(Func<bool> _fncDoCancel);
		bool HasSelectedDevice();
		bool HasSelectedDeviceWithState(EnumDeviceState? _enStates);
		bool HasSelectedDeviceWithStateExceptUnknownAndError();
		bool HasSelectedDeviceWithStateUpdateOrOpenUpdate();
		void CheckAndUpdateDeviceState(ICSDevice _csDevice, bool _fOpenUpdateOverridesUpdate, Func<bool> _fncDoCancel);
		void Init(HashSet<ushort> _hsSupportedManufacturerIds = null, Dictionary<ushort, HashSet<ulong>> _dicSupportedHWTypesForManufacturer = null);
	}
}
