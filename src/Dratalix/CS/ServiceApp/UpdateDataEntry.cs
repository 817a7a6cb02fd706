/*
 * Declares the update data entry hierarchy. A base entry has a file name, data, a version and a
 * GUID. A software entry adds interface object details, a processing order and software versions,
 * and app, updater and release-notes kinds build on these. An updater adds nothing to a software
 * entry, so only its type sets it apart from an app. A list of base entries offers interface-typed
 * Add, Remove and Contains overloads that return bool.
 */
using Dratalix.CS.ServiceApp.Events;
using DranoTra.Ets.Sdk;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

// ReSharper disable once CheckNamespace
namespace Dratalix.CS.ServiceApp
{
	#region Interfaces

	/// <summary>
	/// Interface IUpdateDataEntry
	/// </summary>
	public interface IUpdateDataEntry 
	{
		//Properties:
		#region Properties

		string					FileName { get; }
		/// <summary>
		/// Data is the only settable property in this interface.
		/// </summary>
		byte[]					Data { get; set; }
		ushort					Version { get; }
		/// <summary>
		/// Version keeps the downdate marking, VersionWithoutDowndateFlag drops it, and IsDowndate
		/// reports it.
		/// </summary>
		ushort					VersionWithoutDowndateFlag { get; }
		bool					IsDowndate { get; }
		Guid					Guid { get; }

		#endregion

	}

	/// <summary>
	/// Interface IUpdateDataEntries
	/// </summary>
	public interface IUpdateDataEntries : IList<UpdateDataEntryBase>
	{
		//Properties:
		#region Properties

		bool					IsEmpty { get; }

		#endregion

		//Functions:
		#region Functions

		bool					Add( IUpdateDataEntry _updateDataEntry );
		bool					Remove( IUpdateDataEntry _updateDataEntry );
		bool					Contains( IUpdateDataEntry _updateDataEntry );

		#endregion
	}

	/// <summary>
	/// Interface IUpdateDataEntrySoftware
	/// </summary>
	public interface IUpdateDataEntrySoftware : IUpdateDataEntry
	{
		//Properties:
		#region Properties

		byte					InterfaceObjectIndex { get; }
		ushort					InterfaceObjectType { get; }
		int						ProcessingOrder { get; }
		SoftwareVersions		SoftwareVersions { get; }

		#endregion

	}

	/// <summary>
	/// Interface IUpdateDataEntrySoftwareApp
	/// </summary>
	public interface IUpdateDataEntrySoftwareApp : IUpdateDataEntrySoftware
	{
		//Properties:
		#region Properties

		EnumCategory			Category { get; }
		/// <summary>
		/// Readers must handle null separately from true and false.
		/// </summary>
		bool?					EtsCommissioning { get; } //has to be nullable
		ushort?					SchemaVersion { get; }
		int						ActivationDuration { get; }

		#endregion

	}

	/// <summary>
	/// Interface IUpdateDataEntrySoftwareUpdater
	/// </summary>
	public interface IUpdateDataEntrySoftwareUpdater : IUpdateDataEntrySoftware
	{
	}

	/// <summary>
	/// Interface IUpdateDataEntryReleaseNotes
	/// </summary>
	public interface IUpdateDataEntryReleaseNotes : IUpdateDataEntry
	{
		//Properties:
		#region Properties

		string					SWVersion { get; }

		#endregion

	}

	#endregion
}
