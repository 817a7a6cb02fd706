/*
 * Background worker that picks the devices to commission, for a chosen or the latest firmware
 * version, optionally activation only.
 */
using Dratalix.CS.ServiceApp.Events;
using System.Collections.Generic;

namespace Dratalix.CS.ServiceApp
{
	public interface IDetermineDevicesToBeCommissionedWorker : IBackgroundWorker, ICanFireDebugMsgEvent
	{
		void DoDetermineDevicesToBeCommissioned(List<ICSDevice> _liDevices, ushort _wSelectedFirmwareVersion, bool _fUseLatestVersion, bool _fActivationOnly);
	}
}
