/*
 * Per-device data: selection and error flags, hardware type bytes plus a numeric form, priority,
 * download and firmware kind, state, change log, release notes and a list of interface objects.
 * Interface objects are added by kind, cleared, and looked up by index or by role, with optional
 * cancel callbacks. IsMatchDevice filters by selection and state.
 */
using System;
using System.Collections.Generic;

namespace Dratalix.CS.ServiceApp
{
	public interface IDeviceInfo
	{
		bool IsSelected { get; set; }
		bool Error { get; set; }
		byte[] HardwareType { get; set; }
		ulong HardwareTypeAsLong { get; }
		uint Priority { get; set; }
		EnumDownloadType DLType { get; set; }
		EnumLoadedFirmwareType LoadedFirmwareType { get; set; }

		List<IInterfaceObject> InterfaceObjects { get; }
		EnumDeviceState State { get; set; }
		List<string> ChangeLog { get; }
		List<string> ReleaseNotes { get; }

		void AddInterfaceObjectDevice(IInterfaceObjectDevice _interfaceObject);
		void AddInterfaceObjectUpdate(IInterfaceObjectUpdate _interfaceObject);
		void ClearInterfaceObjects();
		IInterfaceObjectDevice GetInterfaceObjectDevice(Func<bool>_fncDoCancel);
		IInterfaceObjectUpdate GetInterfaceObjectUpdate(byte _bObjectIndex, Func<bool> _fncDoCancel);
		IInterfaceObjectUpdate GetInterfaceObjectUpdateFirmwareApp(Func<bool> _fncDoCancel);
		IInterfaceObjectUpdate GetInterfaceObjectUpdateUpdater(Func<bool> _fncDoCancel);
		bool HasInterfaceObjects();
		IEnumerable<IInterfaceObjectUpdate> InterfaceObjectsUpdate(Func<bool> _fncDoCancel = null);
		bool IsMatchDevice(bool? _fnIsSelected, EnumDeviceState? _enStates);
	}
}
