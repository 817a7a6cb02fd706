/*
 * Declares an update container file, which groups update data entries with the manufacturer IDs,
 * hardware types and single-byte hardware version they apply to, and a list of such files. Besides
 * the IList<UpdateContainerFile> members, the list has interface-typed Add, Remove and Contains
 * overloads that return bool.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Dratalix.CS.ServiceApp
{
	#region Interfaces

	/// <summary>
	/// Interface IUpdateContainerFile
	/// </summary>
	public interface IUpdateContainerFile 
	{
		#region Properties

		IManufacturerIds		ManufacturerIds { get; }
		byte					HardwareVersion { get; }
		IHardwareTypes			HardwareTypes { get; }
		IUpdateDataEntries		UpdateDataEntries { get; }

		#endregion

		#region Functions

		void					Clear();
		string					ToString();

		#endregion
	}

	/// <summary>
	/// Interface IUpdateContainerFiles
	/// </summary>
	public interface IUpdateContainerFiles : IList<UpdateContainerFile>
	{
		#region Properties

		bool					IsEmpty { get; }

		#endregion

		#region Functions

		bool					Add( IUpdateContainerFile _file );
		bool					Remove( IUpdateContainerFile _file );
		bool					Contains( IUpdateContainerFile _file );

		#endregion
	}

	#endregion
}
