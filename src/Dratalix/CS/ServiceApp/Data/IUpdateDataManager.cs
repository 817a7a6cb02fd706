/*
 * Declares the contract for querying stored firmware update data per device. It covers which app
 * and updater versions exist and which are newest, whether a version is an update or a downdate,
 * and which release notes and ETS commissioning flags belong to a version, and it also persists
 * new container files. Most queries take a Func<bool> cancel callback so a long search can be
 * stopped, and on several of them it is optional with a null default. Multi-device results come
 * back through ref collections, so the caller creates and owns those lists and dictionaries.
 */
using Dratalix.CS.ServiceApp.Data.Persister;
using Dratalix.CS.ServiceApp.Manufacturer;
using System;
using System.Collections.Generic;
using System.IO.Compression;

namespace Dratalix.CS.ServiceApp.Data
{
	/// <summary>
	/// Interface IUpdateDataManager
	/// </summary>
	public interface IUpdateDataManager : IItemExistence
	{
		//Properties:
		#region Properties

		IDetermineDevicesToBeCommissionedWorker DetermineDevicesToBeCommissionedWorker { get; }

		#endregion Properties

		//Methods:
		#region Methods

		void								DeleteUpdateData();

		/// <summary>
		/// Fills the caller-created list through ref from a device-to-version map, which has the
		/// same shape as the one GetAndCheckFirmwareVersionForDevices fills, so the two calls can
		/// be chained. Here the cancel callback has no default.
		/// </summary>
		void								DetermineDevicesToBeCommissioned( Dictionary<ICSDevice, ushort> _dicDevicesAndFirmwareVersion, bool _fActivationOnly, ref List<ICSDevice> _liDevicesToBeCommissioned, Func<bool> _fncDoCancel );
		bool								DetermineEtsCommissioning( ICSDevice _csDevice, IUpdateDataEntrySoftwareApp _updateDataApp, Func<bool> _fncDoCancel );
		bool								ExistsUpdateContainerFile( IUpdateContainerFile _updateContainerFile );
		//Checks if any update data is available for device
		bool								FirmwareUpdateDataExistsForDevice( ICSDevice _csDevice, Func<bool> _fncDoCancel );

		//Checks and, if neccessary, determines other version of firmware app and firmware updater
		ushort?								GetAndCheckFirmwareVersionForDevice( ICSDevice _csDevice, ushort _wSelectedFirmwareVersion, bool _fUseLatestVersion, bool _fActivationOnly, Func<bool> _fncDoCancel );

		//Checks and, if neccessary, determines other version of firmware app and firmware updater
		int									GetAndCheckFirmwareVersionForDevices( List<ICSDevice> _liDevices, ushort _wSelectedFirmwareVersion, bool _fUseLatestVersion, bool _fActivationOnly, ref Dictionary<ICSDevice, ushort> _dicDevicesAndFirmwareVersion, Func<bool> _fncDoCancel );
		/// <summary>
		/// Keys are ushort manufacturer IDs and values are sets of ulong hardware types, the same
		/// shapes that GetListOfManufacturerIds and GetListOfHardwareTypesForManufacturer return
		/// one at a time.
		/// </summary>
		Dictionary<ushort, HashSet<ulong>>	GetDictionaryOfHardwareTypesForAllManufacturers( Func<bool> _fncDoCancel = null );
		bool								GetEtsCommissioningFlagForDeviceAndFWVersion( ICSDevice _csDevice, ushort _wFirmwareVersion, Func<bool> _fncDoCancel );
		/// <summary>
		/// Splits results into two caller-created lists, one for downdates and one for updates. The
		/// ignore-state flag defaults to false here, while GetFirmwareUpdateInfoForDevice requires
		/// it.
		/// </summary>
		void								GetFirmwareDataInfoForDevice( ICSDevice _csDevice, ref List<IUpdateDataEntrySoftwareApp> _liFirmwareDowndates, ref List<IUpdateDataEntrySoftwareApp> _liFirmwareUpdates, bool _fIgnoreState = false, Func<bool> _fncDoCancel = null );
		List<IUpdateDataEntrySoftwareApp>	GetFirmwareUpdateInfoForDevice( ICSDevice _csDevice, bool _fIgnoreState, Func<bool> _fncDoCancel );
		ushort								GetLatestFirmwareAppVersionForDevice( ICSDevice _csDevice, Func<bool> _fncDoCancel = null );

		ushort                              GetLatestFirmwareUpdaterVersionForDevice( ICSDevice _csDevice, Func<bool> _fncDoCancel );
		/// <summary>
		/// Returns both latest versions at once as nullable out values, unlike the single-version
		/// getters above, which return a plain ushort.
		/// </summary>
		void								GetLatestFirmwareVersionsForDevice( ICSDevice _csDevice, out ushort? _wnLatestFirmwareAppVersion, out ushort? _wnLatestFirmwareUpdaterVersion, Func<bool> _fncDoCancel );
		HashSet<ulong>						GetListOfHardwareTypesForManufacturer( ushort _wManufacturerId, Func<bool> _fncDoCancel );
		HashSet<ushort>						GetListOfManufacturerIds();
		CSMetaDataReleaseNotes				GetMetaDataReleaseNotesForDeviceFWVersion( ICSDevice _csDevice, ushort _wFirmwareVersion, string _sLanguageName, Func<bool> _fncDoCancel = null );
		CSMetaDataReleaseNotes				GetMetaDataReleaseNotesForLatestFirmwareVersionForDevice( ICSDevice _csDevice, string _sLanguageName, Func<bool> _fncDoCancel = null );
		CSMetaReleaseNotes					GetMetaReleaseNotesForDeviceFWVersion( ICSDevice _csDevice, ushort _wFirmwareVersion, Func<bool> _fncDoCancel );

		/// <summary>
		/// Gives release notes for one language by name. The next method takes already loaded meta
		/// release notes instead of a device and version.
		/// </summary>
		CSLanguageDependentMetaReleaseNotes GetReleaseNotesForDeviceFWVersion( ICSDevice _csDevice, ushort _wFirmwareVersion, string _sLanguageName, Func<bool> _fncDoCancel = null );
		CSLanguageDependentMetaReleaseNotes GetReleaseNotesFromMetaReleaseNotes( CSMetaReleaseNotes _metaReleaseNotes, string _sLanguageName );
		string								GetSWVersionFromUpdateData( IUpdateDataEntry _updateData );
		IUpdateDataEntrySoftwareApp			GetUpdateDataWithFirmwareAppForDeviceAndFWVersion( ICSDevice _csDevice, ushort _wFirmwareVersion, Func<bool> _fncDoCancel );
		IUpdateDataEntrySoftwareUpdater		GetUpdateDataWithFirmwareUpdaterForDeviceAndFWVersion( ICSDevice _csDevice, ushort _wFirmwareVersion, Func<bool> _fncDoCancel );
		IUpdateDataEntryReleaseNotes		GetUpdateDataWithReleaseNotesForDeviceFWVersion( ICSDevice _csDevice, ushort _wFirmwareVersion, Func<bool> _fncDoCancel );
		/// <summary>
		/// A version value can carry a downdate marking: these helpers strip it or classify the
		/// value, matching the IsDowndate and VersionWithoutDowndateFlag properties of update data
		/// entries.
		/// </summary>
		ushort								GetVersionWithoutDowndateFlag( ushort _wVersion );
		bool								IsFirmwareForDowndate( ushort _wVersion );
		bool								IsFirmwareForUpdate( ushort _wVersion );
		bool								IsUpdateDataValid( Func<bool> _fncDoCancel = null );
		bool								IsValidFirmwareAppVersionForDevice( ICSDevice _csDevice, ushort _wFirmwareAppVersion, Func<bool> _fncDoCancel = null );

		/// <summary>
		/// The flag chooses whether existing stored data may be overwritten.
		/// </summary>
		bool								PersistUpdateData( IUpdateContainerFile _updateContainerFile, bool _fOverwriteExisting );

		#endregion Methods
	}
}
