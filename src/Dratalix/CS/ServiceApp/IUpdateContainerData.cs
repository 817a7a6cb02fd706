/*
 * Declares a container of update files that can be cleared, optionally deeply, and written out as
 * a byte array.
 */
namespace Dratalix.CS.ServiceApp
{
	/// <summary>
	/// Interface IUpdateContainerData
	/// </summary>
	public interface IUpdateContainerData
	{
		#region Properties

		UpdateContainerFiles	Files { get; }

		#endregion

		#region Functions

		void					Clear( bool _fDeep = false );
		byte[]					WriteToByteArray();

		#endregion
	}
}
