/*
 * Load event byte codes 1 to 4; Unload is declared first but has value 4.
 */
namespace Dratalix.CS.ServiceApp
{
	public enum EnumbLoadEvent : byte
	{
		Unload = 4,
		StartLoading = 1,
		LoadCompleted = 2,
		Additional = 3
	}
}
