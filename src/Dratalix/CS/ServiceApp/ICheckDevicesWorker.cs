/*
 * Background worker that checks a list of devices, optionally verifying hardware type, and passes
 * an object through.
 */
using Dratalix.CS.ServiceApp.Events;
using System.Collections.Generic;

namespace Dratalix.CS.ServiceApp
{
	public interface ICheckDevicesWorker : IBackgroundWorker
	{
		void DoCheckDevices(List<ICSDevice> _liDevices, bool _fVerifyHardwareType, object _objPassThrough);
	}
}
