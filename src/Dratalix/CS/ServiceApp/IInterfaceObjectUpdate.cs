/*
 * Update interface object, adding a firmware-loaded flag and a file usage kind.
 */
using DranoTra.Ets.Sdk.Network;

namespace Dratalix.CS.ServiceApp
{
	public interface IInterfaceObjectUpdate : IInterfaceObject
	{
		bool IsFirmwareLoaded { get; }
		EnumUpdateFileUsage Usage { get; }
	}
}
