/*
 * Background worker that performs a factory reset on a list of devices.
 */
using Dratalix.CS.ServiceApp.Events;
using System.Collections.Generic;

namespace Dratalix.CS.ServiceApp
{
	public interface IFactoryResetWorker : IBackgroundWorker
	{
		void DoFactoryReset(List<ICSDevice> _liDevices);
	}
}
