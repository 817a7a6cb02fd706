/*
 * Declares path-based handling of update files: generating update container data from a file,
 * persisting it, checking whether its data already exists, and deleting temporary files.
 */
using Dratalix.CS.ServiceApp.Data;
using Dratalix.CS.ServiceApp.Data.Persister;
using System.Collections.Generic;

namespace Dratalix.CS.ServiceApp
{
	/// <summary>
	/// Interface IUpdateFileManager
	/// </summary>
	public interface IUpdateFileManager
	{
		#region Functions

		void					DeleteTempUpdateFiles();
		bool					ExistsDataOfUpdateFile( string _sUpdateFilePath );
		bool					GenerateAndPersistUpdateData( string _sUpdateFilePath );
		IUpdateContainerFile	GenerateUpdateData( string _sUpdateFilePath );

		bool					PersistUpdateContainerFiles( List<IUpdateContainerFile> _liUpdateContainerFiles );
		#endregion
	}
}
