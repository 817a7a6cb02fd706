/*
 * Communication role: Server is 0, Client 1, and Unknown -1.
 */
namespace Dratalix.CS.DevHelperShared
{
	public enum EnumCommunicationMode
	{
		Unknown = -1,
		Server = 0,
		Client = 1
	}
}
