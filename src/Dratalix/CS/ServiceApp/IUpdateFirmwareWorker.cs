/*
 * Declares a disposable background worker that updates the firmware of a list of devices.
 */
using DranoTra.Ets.Sdk.Project;
using System;
using System.Collections.Generic;

namespace Dratalix.CS.ServiceApp
{
	/// <summary>
	/// Interface IUpdateFirmwareWorker
	/// </summary>
	public interface IUpdateFirmwareWorker : IBackgroundWorker, IDisposable
	{
		#region Functions

		void DoUpdateFirmware( List<ICSDevice> _liDevices );

		#endregion
	}
}
