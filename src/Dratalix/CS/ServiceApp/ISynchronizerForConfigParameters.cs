/*
 * Declares a component that is initialised with ETS information and synchronises configuration
 * parameters. IsInitialized lets a caller check its state before calling Synchronize alone.
 */
using DranoTra.Ets.Sdk.Project;

namespace Dratalix.CS.ServiceApp
{
	/// <summary>
	/// Interface ISynchronizerForConfigParameters
	/// </summary>
	public interface ISynchronizerForConfigParameters
	{
		#region Properties

		bool													IsInitialized { get; }

		#endregion

		#region Functions

		void													Init( IEtsInfo _etsInfo );
		void													InitAndSynchronize( IEtsInfo _etsInfo, IConfigParameters _configParameters );
		void													Synchronize( IConfigParameters _configParameters );

		#endregion
	}
}
