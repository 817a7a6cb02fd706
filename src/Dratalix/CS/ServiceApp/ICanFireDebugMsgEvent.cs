/*
 * Marks a type that raises DebugMessageEvent carrying DebugMessageEventArgs.
 */
using Dratalix.CS.ServiceApp.Events;
using System;

namespace Dratalix.CS.ServiceApp
{
	public interface ICanFireDebugMsgEvent
	{
		event EventHandler<DebugMessageEventArgs> DebugMessageEvent;
	}
}
