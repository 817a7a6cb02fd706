/*
 * Begin and end update pair, with IsUpdating to query the current status.
 */
namespace Dratalix.CS.ServiceApp
{
	public interface IIsUpdatable
	{
		void BeginUpdate();
		bool IsUpdating();
		void EndUpdate();
	}
}
