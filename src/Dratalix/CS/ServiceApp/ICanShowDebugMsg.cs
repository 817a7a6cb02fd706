/*
 * Adds a format-string debug output method to the debug event source.
 */
using Dratalix.CS.ServiceApp.Events;

namespace Dratalix.CS.ServiceApp
{
	public interface ICanShowDebugMsg : ICanFireDebugMsgEvent
	{
		void ShowDebugMsg(string _sFormat, params object[] _obj);
	}
}
