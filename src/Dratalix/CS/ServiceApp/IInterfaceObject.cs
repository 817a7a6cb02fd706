/*
 * Common interface object data: byte index, name, load state and version.
 */
using DranoTra.Ets.Sdk.Network;

namespace Dratalix.CS.ServiceApp
{
	public interface IInterfaceObject
	{
		byte ObjectIndex { get; set; }
		string ObjectName { get; set; }
		EnumbLoadState LoadState { get; set; }
		ushort Version { get; set; }
	}
}
