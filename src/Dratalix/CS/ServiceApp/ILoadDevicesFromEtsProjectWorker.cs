/*
 * Background worker that loads ETS devices into a CSDevicesCache, with an optional
 * individual-address check, manufacturer id set and hardware type map; it takes the concrete cache
 * class, not IDevicesCache.
 */
using Dratalix.CS.ServiceApp.Data;
using Dratalix.CS.ServiceApp.Events;
using System.Collections.Generic;

namespace Dratalix.CS.ServiceApp
{
	public interface ILoadDevicesFromEtsProjectWorker : IBackgroundWorker, ICanFireDebugMsgEvent
	{
		void DoLoadDevicesFromEtsProjectAsync(CSDevicesCache _devicesCache, IEnumerable<DranoTra.Ets.Sdk.Project.IDevice> _liDevices, bool? _fnCheckIndividualAddress, HashSet<ushort> _hsSupportedManufacturerIds = null, Dictionary<ushort, HashSet<ulong>> _dicSupportedHWTypesForManufacturer = null);
	}
}
