/*
 * Adds debug output that formats a message with an update file usage value.
 */
namespace Dratalix.CS.ServiceApp
{
	public interface ICanShowDebugMsgUpdateFileUsage : ICanShowDebugMsg
	{
		void ShowDebugMsgUpdateFileUsage(string _sFormat, EnumUpdateFileUsage _eUsage);
	}
}
