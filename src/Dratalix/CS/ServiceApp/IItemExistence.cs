/*
 * Exposes a single Exists check reporting whether the item is present.
 */
namespace Dratalix.CS.ServiceApp
{
	public interface IItemExistence
	{
		bool Exists();
	}
}
