/*
 * Declares a software version, given as a usage string and a version string, and a list of such
 * versions. Besides the IList<SoftwareVersion> members, the list has an IsEmpty flag and
 * interface-typed Add, Remove and Contains overloads that return bool.
 */
using System.Collections.Generic;

namespace Dratalix.CS.ServiceApp
{
	#region Interfaces

	/// <summary>
	/// Interface ISoftwareVersion
	/// </summary>
	public interface ISoftwareVersion 
	{
		//Methods
		#region Methods

		string Usage{ get; }

		string SWVersion{ get; }

		#endregion
	}

	/// <summary>
	/// Interface ISoftwareVersions
	/// </summary>
	public interface ISoftwareVersions : IList<SoftwareVersion>
	{
		//Properties:
		#region Properties

		bool					IsEmpty { get; }

		#endregion

		//Methods:
		#region Methods

		bool					Add( ISoftwareVersion _softwareVersion );
		bool					Remove( ISoftwareVersion _softwareVersion );
		bool					Contains( ISoftwareVersion _softwareVersion );

		#endregion
	}

	#endregion
}
