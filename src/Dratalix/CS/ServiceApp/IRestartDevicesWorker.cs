/*
 * Declares a disposable background worker that restarts either a single device or a list of
 * devices.
 */
using DranoTra.Ets.Sdk.Project;
using System;
using System.Collections.Generic;

namespace Dratalix.CS.ServiceApp
{
	/// <summary>
	/// Interface IRestartDevicesWorker
	/// </summary>
	public interface IRestartDevicesWorker : IBackgroundWorker, IDisposable
	{
		#region Functions

		void DoRestartDevice( ICSDevice _csDevice );
		void DoRestartDevices( List<ICSDevice> _liDevices );

		#endregion
	}
}
