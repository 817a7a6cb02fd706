/*
 * Adds debug output of raw byte arrays, with or without a title.
 */
namespace Dratalix.CS.ServiceApp
{
	public interface ICanShowDebugMsgData : ICanShowDebugMsg
	{
		void ShowDebugMsgData(byte[] _baData);
		void ShowDebugMsgData(string _sTitle, byte[] _baData);
	}
}
