/*
 * Wraps an ETS project IDevice together with its IDeviceInfo and offers naming, state handling and
 * version queries. Most queries take a Func<bool> cancel callback, optional on several, and return
 * nullable ushort versions or interface objects. Devices are comparable to each other, so lists of
 * them can be sorted. The reset methods clear the stored state, the interface objects, or both.
 */
using DranoTra.Ets.Sdk.Project;
using System;

namespace Dratalix.CS.ServiceApp
{
	public interface ICSDevice : IComparable<ICSDevice>
	{
		IDevice Device { get; }
		IDeviceInfo Info { get; }

		string CreateName();
		string GetDescription();
		string GetDescriptionAndName();
		EnumDeviceState GetDeviceStateFromInterfaceObjectInfoOfDevice(Func<bool> _fncDoCancel);
		EnumDeviceState GetDeviceState();
		/// <summary>
		/// The nullable return lets a version be absent instead of being encoded as a special
		/// number.
		/// </summary>
		ushort? GetFirmwareVersionToActivate(Func<bool> _fncDoCancel);
		string GetInstalledApplicationVersion(Func<bool> _fncDoCancel = null);
		string GetInstalledStackVersion(Func<bool> _fncDoCancel);
		ushort? GetInstalledFirmwareVersion(Func<bool> _fncDoCancel = null);
		IInterfaceObjectDevice GetInterfaceObjectDevice(Func<bool> _fncDoCancel = null);
		IInterfaceObjectUpdate GetInterfaceObjectUpdate(byte _bObjectIndex, Func<bool> _fncDoCancel);
		IInterfaceObjectUpdate GetInterfaceObjectUpdateFirmwareApp(Func<bool> _fncDoCancel);
		IInterfaceObjectUpdate GetInterfaceObjectUpdateUpdater(Func<bool> _fncDoCancel);
		ushort? GetLoadedFirmwareVersion(Func<bool> _fncDoCancel = null);
		ushort? GetManufacturerIdFromProductDataBase();
		bool IsMatchDevice(bool? _fnIsSelected, EnumDeviceState? _enStates);
		bool IsUpdateOpen(Func<bool> _fncDoCancel = null);
		void ResetDeviceState();
		void ResetDeviceStateAndInterfaceObjectsOfDevice();
		void ResetInterfaceObjectsOfDevice();
		void SetDeviceState(EnumDeviceState _eDeviceState);
	}
}
