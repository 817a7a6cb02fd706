/*
 * Declares a disposable background worker that unloads one device or a list of devices, with a
 * flag that selects a full unload.
 */
using DranoTra.Ets.Sdk.Project;
using System;
using System.Collections.Generic;

namespace Dratalix.CS.ServiceApp
{
	/// <summary>
	/// Interface IUnloadDevicesWorker
	/// </summary>
	public interface IUnloadDevicesWorker : IBackgroundWorker, IDisposable
	{
		#region Functions

		void DoUnloadDevice( ICSDevice _csDevice, bool _fFullUnload );
		void DoUnloadDevices( List<ICSDevice> _liDevices, bool _fFullUnload );

		#endregion
	}
}
