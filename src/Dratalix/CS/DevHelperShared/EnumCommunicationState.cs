/*
 * Connection states: NotConnected is -1, Searching to Disconnecting run 0 to 3.
 */
namespace Dratalix.CS.DevHelperShared
{
	public enum EnumCommunicationState
	{
		NotConnected = -1,
		Searching = 0,
		Connecting = 1,
		Operation = 2,
		Disconnecting = 3
	}
}
