/*
 * Read-only device identity from an interface object: manufacturer id, hardware type, serial
 * number, software version, build id, schema, hardware reference and version, and version strings.
 */
using DranoTra.Ets.Sdk.Network;

namespace Dratalix.CS.ServiceApp
{
	public interface IInterfaceObjectDevice : IInterfaceObject
	{
		ushort ManufacturerId { get; }
		byte[] HardwareType { get; }
		byte[] SerialNumber { get; }
		byte[] SwVersion { get; }
		byte[] BuildId { get; }
		ushort SchemaVersion { get; }
		byte[] HardwareReference { get; }
		byte HardwareVersion { get; }
		string UserStackVersion { get; }
		string UserApplicationVersion { get; }
	}
}
