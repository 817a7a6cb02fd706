/*
 * Handler signature for receiving DebugMessageEventArgs from a debug message source.
 */
using Dratalix.CS.ServiceApp.Events;

namespace Dratalix.CS.ServiceApp
{
	public interface ICanHandleDebugMsg
	{
		void OnDebugMessageEvent(object sender, DebugMessageEventArgs e);
	}
}
