/*
 * Holds ICSDevice objects keyed by string id, with a load state, and fills itself from a list of
 * ETS devices either in the background, raising progress and completion events, or synchronously
 * through a progress callback. A running load can be queried for busy and cancelled.
 */
using Dratalix.CS.ServiceApp.Events;
using DranoTra.Ets.Sdk.Project;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Dratalix.CS.ServiceApp
{
	public interface IDevicesCache : IDisposable, ICanFireDebugMsgEvent
	{
		Dictionary<string, ICSDevice> Devices { get; }
		EnumDevicesCacheState State { get; }

		event EventHandler<RunWorkerCompletedEventArgs> LoadDevicesCompleteEvent;
		event EventHandler<ProgressChangedEventArgs> LoadDevicesProgressChangedEvent;

		/// <summary> Initialisiert den DevicesCache. </summary>
		void Init(bool? _fnCheckIndividualAddress = null, HashSet<ushort> _hsSupportedManufacturerIds = null, Dictionary<ushort, HashSet<ulong>> _dicSupportedHWTypesForManufacturer = null);
		bool IsLoadDevicesFromEtsProjectBusy();
		void DoCancelLoadDevicesFromEtsProject();
		void Clear();
		void AddDevice(ICSDevice _csDevice);
		void RemoveDevice(ICSDevice _csDevice);
		ICSDevice GetDevice(string _sId);
		Dictionary<string, ICSDevice>.ValueCollection GetDevices();
		List<ICSDevice> GetListOfDevices();
		bool HasDevice();

		void DoLoadDevicesFromDevicesList(IEnumerable<IDevice> _liDevices);
		/// <summary>
		/// The overloads differ only by the hardware type filter, a map from ushort to sets of
		/// ulong.
		/// </summary>
		void DoLoadDevicesFromDevicesList(IEnumerable<IDevice> _liDevices, Dictionary<ushort, HashSet<ulong>> _dicSupportedHWTypesForManufacturer);
		bool DoLoadDevicesFromDevicesListSync(IEnumerable<IDevice> _liDevices, Dictionary<ushort, HashSet<ulong>> _dicSupportedHWTypesForManufacturer, Func<int, object, bool> _fncReportProgress);
	}
}
