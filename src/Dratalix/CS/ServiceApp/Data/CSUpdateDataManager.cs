using DranoTra.Ets.Sdk.Project;
using System;
using System.Collections.Generic;
using System.IO;

namespace Dratalix.CS.ServiceApp.Data
{
	/// <summary>
	/// Keeps the update container data in the project and answers the questions about firmware
	/// versions, release notes, hardware types and commissioning from it.
	/// <para>Storage (add-in data of this add-in): the entry <see cref="sNAME_UPDATE_CONTAINER_DATA"/>
	/// holds <see cref="UpdateContainerData.WriteToByteArray"/>, which leaves out the data of the
	/// entries; the data of each update data entry is kept in its own entry named
	/// <see cref="sNAME_UPDATE_CONTAINER_DATA"/> + "_" + the entry's Guid.</para>
	/// <para>A container file belongs to a device when it lists the device's manufacturer (product
	/// database) and hardware type (project) and, once the device object has been read from the
	/// device, its hardware version.</para>
	/// </summary>
	public class CSUpdateDataManager : IUpdateDataManager
	{
		#region Constants

		/// <summary>
		/// Name of the add-in data entry with the update container data.
		/// </summary>
		public const string					sNAME_UPDATE_CONTAINER_DATA			= "UpdateContainerData_V1";

		/// <summary>
		/// Name prefix of the add-in data entries with the data of the update data entries.
		/// </summary>
		private const string				sNAME_PREFIX_UPDATE_DATA			= sNAME_UPDATE_CONTAINER_DATA + "_";

		/// <summary>
		/// Matches the container entry and every data entry, and nothing else.
		/// </summary>
		private const string				sREGEX_PATTERN_UPDATE_DATA			= "^" + sNAME_UPDATE_CONTAINER_DATA + "(_.*)?$";

		#endregion

		#region Members

		private readonly ILogger			m_log;
		private readonly IDataManager		m_dataManager;
		private readonly IUpdateContainerData m_updateContainerData;
		private readonly IDetermineDevicesToBeCommissionedWorker m_determineDevicesToBeCommissionedWorker;

		/// <summary>
		/// Guards the container data: files are added from the UI thread while workers read them.
		/// </summary>
		private readonly object				m_oLock								= new object();

		#endregion

		#region Properties

		public IDetermineDevicesToBeCommissionedWorker DetermineDevicesToBeCommissionedWorker
		{
			get { return m_determineDevicesToBeCommissionedWorker; }
		}

		#endregion

		#region Constructors

		/// <summary>
		/// ETS info and project are not needed here: the project is reached through the data manager.
		/// </summary>
		public CSUpdateDataManager( ILogger _log, IEtsInfo _etsInfo, IProject _project, IDataManager _dataManager, IUpdateContainerData _updateContainerData )
		{
			if (_log == null)
			{
				throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_log"));
			}
			if (_dataManager == null)
			{
				throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_dataManager"));
			}
			if (_updateContainerData == null)
			{
				throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_updateContainerData"));
			}

			m_log								= _log;
			m_dataManager						= _dataManager;
			m_updateContainerData				= _updateContainerData;
			m_determineDevicesToBeCommissionedWorker = new CSDetermineDevicesToBeCommissionedWorker(_log, this);
		}

		#endregion

		#region Static methods

		/// <summary>
		/// Reads the update container data and the data of its entries from the project. Returns
		/// null when nothing is stored or the stored data cannot be read.
		/// </summary>
		public static IUpdateContainerData ReadUpdateContainerData( ILogger _log, IDataManager _dataManager )
		{
			IUpdateContainerData updateContainerData = ReadUpdateContainerDataWithoutEntryData(_log, _dataManager);
			if (updateContainerData == null)
			{
				return null;
			}

			foreach (UpdateContainerFile updateContainerFile in updateContainerData.Files)
			{
				foreach (UpdateDataEntryBase updateDataEntry in updateContainerFile.UpdateDataEntries)
				{
					IDataEntry dataEntry		= _dataManager.ReadDataEntry(GetDataEntryName(updateDataEntry));
					if (dataEntry != null)
					{
						updateDataEntry.Data	= dataEntry.Data;
					}
					else
					{
						_log.Warning("Data of update data entry '{0}' (Guid {1}) not found", updateDataEntry.FileName, updateDataEntry.Guid);
					}
				}
			}

			return updateContainerData;
		}

		private static IUpdateContainerData ReadUpdateContainerDataWithoutEntryData( ILogger _log, IDataManager _dataManager )
		{
			IDataEntry dataEntry				= _dataManager.ReadDataEntry(sNAME_UPDATE_CONTAINER_DATA);
			if ((dataEntry == null) || (dataEntry.Data == null) || (dataEntry.Data.Length == 0))
			{
				return null;
			}

			try
			{
				return UpdateContainerData.CreateFromByteArray(dataEntry.Data);
			}
			catch (Exception e)
			{
				_log.Error("Update container data not readable: {0}", e.Message);
				return null;
			}
		}

		private static string GetDataEntryName( IUpdateDataEntry _updateDataEntry )
		{
			return sNAME_PREFIX_UPDATE_DATA + _updateDataEntry.Guid.ToString("N");
		}

		private static bool IsCanceled( Func<bool> _fncDoCancel )
		{
			return (_fncDoCancel != null) && _fncDoCancel();
		}

		#endregion

		#region IItemExistence Members

		/// <summary>
		/// True when at least one update container file is stored.
		/// </summary>
		public bool Exists()
		{
			lock (m_oLock)
			{
				return !m_updateContainerData.Files.IsEmpty;
			}
		}

		#endregion

		#region IUpdateDataManager Members

		public void DeleteUpdateData()
		{
			lock (m_oLock)
			{
				m_dataManager.DeleteDataEntriesByRegExPattern(sREGEX_PATTERN_UPDATE_DATA);
				m_updateContainerData.Clear();
			}
		}

		public void DetermineDevicesToBeCommissioned( Dictionary<ICSDevice, ushort> _dicDevicesAndFirmwareVersion, bool _fActivationOnly, ref List<ICSDevice> _liDevicesToBeCommissioned, Func<bool> _fncDoCancel )
		{
			if (_liDevicesToBeCommissioned == null)
			{
				_liDevicesToBeCommissioned		= new List<ICSDevice>();
			}
			if (_dicDevicesAndFirmwareVersion == null)
			{
				return;
			}

			foreach (KeyValuePair<ICSDevice, ushort> kvp in _dicDevicesAndFirmwareVersion)
			{
				if (IsCanceled(_fncDoCancel))
				{
					break;
				}

				ICSDevice csDevice				= kvp.Key;
				// Only a device with a loaded firmware waiting for activation is activated.
				if (_fActivationOnly && ((csDevice.Info == null) || (csDevice.Info.State != EnumDeviceState.dsOpenUpdate)))
				{
					continue;
				}

				if (GetEtsCommissioningFlagForDeviceAndFWVersion(csDevice, kvp.Value, _fncDoCancel) &&
					!_liDevicesToBeCommissioned.Contains(csDevice))
				{
					_liDevicesToBeCommissioned.Add(csDevice);
				}
			}
		}

		/// <summary>
		/// A set ets-commissioning flag decides. Without it, commissioning is needed when the entry
		/// names a schema version and the device reports another one.
		/// </summary>
		public bool DetermineEtsCommissioning( ICSDevice _csDevice, IUpdateDataEntrySoftwareApp _updateDataApp, Func<bool> _fncDoCancel )
		{
			if (_updateDataApp == null)
			{
				return false;
			}

			if (_updateDataApp.EtsCommissioning.HasValue)
			{
				return _updateDataApp.EtsCommissioning.Value;
			}

			if (_updateDataApp.SchemaVersion.HasValue && (_csDevice != null) && (_csDevice.Info != null))
			{
				IInterfaceObjectDevice interfaceObjectDevice = _csDevice.GetInterfaceObjectDevice(_fncDoCancel);
				if (interfaceObjectDevice != null)
				{
					return interfaceObjectDevice.SchemaVersion != _updateDataApp.SchemaVersion.Value;
				}
			}

			return false;
		}

		public bool ExistsUpdateContainerFile( IUpdateContainerFile _updateContainerFile )
		{
			lock (m_oLock)
			{
				return m_updateContainerData.Files.Contains(_updateContainerFile);
			}
		}

		public bool FirmwareUpdateDataExistsForDevice( ICSDevice _csDevice, Func<bool> _fncDoCancel )
		{
			return GetFirmwareAppsForDevice(_csDevice, _fncDoCancel).Count > 0;
		}

		/// <summary>
		/// Activation only: the version loaded and waiting for activation. Otherwise the selected or
		/// the latest version, which must be newer than the installed one (an update) or, without
		/// the downdate flag, older (a downdate). Null when there is no such version or no update
		/// data for it.
		/// </summary>
		public ushort? GetAndCheckFirmwareVersionForDevice( ICSDevice _csDevice, ushort _wSelectedFirmwareVersion, bool _fUseLatestVersion, bool _fActivationOnly, Func<bool> _fncDoCancel )
		{
			if ((_csDevice == null) || (_csDevice.Info == null))
			{
				return null;
			}

			ushort wVersion;
			if (_fActivationOnly)
			{
				ushort? wnVersionToActivate		= _csDevice.GetFirmwareVersionToActivate(_fncDoCancel);
				if (!wnVersionToActivate.HasValue)
				{
					return null;
				}
				wVersion						= wnVersionToActivate.Value;
			}
			else
			{
				wVersion						= _fUseLatestVersion ? GetLatestFirmwareAppVersionForDevice(_csDevice, _fncDoCancel) : _wSelectedFirmwareVersion;

				ushort? wnInstalledVersion		= _csDevice.GetInstalledFirmwareVersion(_fncDoCancel);
				if (!wnInstalledVersion.HasValue)
				{
					return null;
				}
				if (IsFirmwareForUpdate(wVersion) && (wVersion <= wnInstalledVersion.Value))
				{
					return null;
				}
				if (IsFirmwareForDowndate(wVersion) && (GetVersionWithoutDowndateFlag(wVersion) >= wnInstalledVersion.Value))
				{
					return null;
				}
			}

			if (!CSInterfaceObject.IsValidVersion(wVersion) ||
				!IsValidFirmwareAppVersionForDevice(_csDevice, wVersion, _fncDoCancel))
			{
				return null;
			}

			return wVersion;
		}

		/// <summary>
		/// Returns the number of devices put into the dictionary; 0 when cancelled.
		/// </summary>
		public int GetAndCheckFirmwareVersionForDevices( List<ICSDevice> _liDevices, ushort _wSelectedFirmwareVersion, bool _fUseLatestVersion, bool _fActivationOnly, ref Dictionary<ICSDevice, ushort> _dicDevicesAndFirmwareVersion, Func<bool> _fncDoCancel )
		{
			if (_dicDevicesAndFirmwareVersion == null)
			{
				_dicDevicesAndFirmwareVersion	= new Dictionary<ICSDevice, ushort>();
			}
			_dicDevicesAndFirmwareVersion.Clear();

			if (_liDevices == null)
			{
				return 0;
			}

			foreach (ICSDevice csDevice in _liDevices)
			{
				if (IsCanceled(_fncDoCancel))
				{
					return 0;
				}

				ushort? wnVersion				= GetAndCheckFirmwareVersionForDevice(csDevice, _wSelectedFirmwareVersion, _fUseLatestVersion, _fActivationOnly, _fncDoCancel);
				if (wnVersion.HasValue)
				{
					_dicDevicesAndFirmwareVersion[csDevice] = wnVersion.Value;
				}
			}

			return _dicDevicesAndFirmwareVersion.Count;
		}

		public Dictionary<ushort, HashSet<ulong>> GetDictionaryOfHardwareTypesForAllManufacturers( Func<bool> _fncDoCancel )
		{
			Dictionary<ushort, HashSet<ulong>> dicHardwareTypes = new Dictionary<ushort, HashSet<ulong>>();

			lock (m_oLock)
			{
				foreach (UpdateContainerFile updateContainerFile in m_updateContainerData.Files)
				{
					if (IsCanceled(_fncDoCancel))
					{
						break;
					}

					foreach (ushort wManufacturerId in updateContainerFile.ManufacturerIds)
					{
						HashSet<ulong> hsHardwareTypes;
						if (!dicHardwareTypes.TryGetValue(wManufacturerId, out hsHardwareTypes))
						{
							hsHardwareTypes		= new HashSet<ulong>();
							dicHardwareTypes.Add(wManufacturerId, hsHardwareTypes);
						}
						AddHardwareTypes(hsHardwareTypes, updateContainerFile.HardwareTypes);
					}
				}
			}

			return dicHardwareTypes;
		}

		/// <summary>
		/// False when there is no update data for the device and version.
		/// </summary>
		public bool GetEtsCommissioningFlagForDeviceAndFWVersion( ICSDevice _csDevice, ushort _wFirmwareVersion, Func<bool> _fncDoCancel )
		{
			IUpdateDataEntrySoftwareApp updateDataApp = GetUpdateDataWithFirmwareAppForDeviceAndFWVersion(_csDevice, _wFirmwareVersion, _fncDoCancel);
			return DetermineEtsCommissioning(_csDevice, updateDataApp, _fncDoCancel);
		}

		/// <summary>
		/// Each firmware version of the device's update data appears once. Unless the state is
		/// ignored, an update must be newer than the installed version and a downdate, without its
		/// flag, older; without a known installed version every version is listed.
		/// </summary>
		public void GetFirmwareDataInfoForDevice( ICSDevice _csDevice, ref List<IUpdateDataEntrySoftwareApp> _liFirmwareDowndates, ref List<IUpdateDataEntrySoftwareApp> _liFirmwareUpdates, bool _fIgnoreState, Func<bool> _fncDoCancel )
		{
			if (_liFirmwareDowndates == null)
			{
				_liFirmwareDowndates			= new List<IUpdateDataEntrySoftwareApp>();
			}
			if (_liFirmwareUpdates == null)
			{
				_liFirmwareUpdates				= new List<IUpdateDataEntrySoftwareApp>();
			}
			_liFirmwareDowndates.Clear();
			_liFirmwareUpdates.Clear();

			if ((_csDevice == null) || (_csDevice.Info == null))
			{
				return;
			}

			ushort? wnInstalledVersion			= _fIgnoreState ? null : _csDevice.GetInstalledFirmwareVersion(_fncDoCancel);

			foreach (IUpdateDataEntrySoftwareApp updateDataApp in GetFirmwareAppsForDevice(_csDevice, _fncDoCancel))
			{
				if (updateDataApp.IsDowndate)
				{
					if (!wnInstalledVersion.HasValue || (updateDataApp.VersionWithoutDowndateFlag < wnInstalledVersion.Value))
					{
						_liFirmwareDowndates.Add(updateDataApp);
					}
				}
				else
				{
					if (!wnInstalledVersion.HasValue || (updateDataApp.Version > wnInstalledVersion.Value))
					{
						_liFirmwareUpdates.Add(updateDataApp);
					}
				}
			}
		}

		/// <summary>
		/// The updates of <see cref="GetFirmwareDataInfoForDevice"/>.
		/// </summary>
		public List<IUpdateDataEntrySoftwareApp> GetFirmwareUpdateInfoForDevice( ICSDevice _csDevice, bool _fIgnoreState, Func<bool> _fncDoCancel )
		{
			List<IUpdateDataEntrySoftwareApp> liFirmwareDowndates = null;
			List<IUpdateDataEntrySoftwareApp> liFirmwareUpdates = null;
			GetFirmwareDataInfoForDevice(_csDevice, ref liFirmwareDowndates, ref liFirmwareUpdates, _fIgnoreState, _fncDoCancel);
			return liFirmwareUpdates;
		}

		/// <summary>
		/// Highest update version (downdates left out); 0xFFFF when there is none.
		/// </summary>
		public ushort GetLatestFirmwareAppVersionForDevice( ICSDevice _csDevice, Func<bool> _fncDoCancel )
		{
			ushort? wnLatestFirmwareAppVersion;
			ushort? wnLatestFirmwareUpdaterVersion;
			GetLatestFirmwareVersionsForDevice(_csDevice, out wnLatestFirmwareAppVersion, out wnLatestFirmwareUpdaterVersion, _fncDoCancel);
			return wnLatestFirmwareAppVersion.HasValue ? wnLatestFirmwareAppVersion.Value : CSInterfaceObject.wVERSION_INVALID;
		}

		/// <summary>
		/// Highest updater version; 0xFFFF when there is none.
		/// </summary>
		public ushort GetLatestFirmwareUpdaterVersionForDevice( ICSDevice _csDevice, Func<bool> _fncDoCancel )
		{
			ushort? wnLatestFirmwareAppVersion;
			ushort? wnLatestFirmwareUpdaterVersion;
			GetLatestFirmwareVersionsForDevice(_csDevice, out wnLatestFirmwareAppVersion, out wnLatestFirmwareUpdaterVersion, _fncDoCancel);
			return wnLatestFirmwareUpdaterVersion.HasValue ? wnLatestFirmwareUpdaterVersion.Value : CSInterfaceObject.wVERSION_INVALID;
		}

		public void GetLatestFirmwareVersionsForDevice( ICSDevice _csDevice, out ushort? _wnLatestFirmwareAppVersion, out ushort? _wnLatestFirmwareUpdaterVersion, Func<bool> _fncDoCancel )
		{
			_wnLatestFirmwareAppVersion			= null;
			_wnLatestFirmwareUpdaterVersion		= null;

			foreach (IUpdateDataEntry updateDataEntry in GetUpdateDataEntriesForDevice(_csDevice, _fncDoCancel))
			{
				if (updateDataEntry is IUpdateDataEntrySoftwareApp)
				{
					if (!updateDataEntry.IsDowndate &&
						(!_wnLatestFirmwareAppVersion.HasValue || (updateDataEntry.Version > _wnLatestFirmwareAppVersion.Value)))
					{
						_wnLatestFirmwareAppVersion		= updateDataEntry.Version;
					}
				}
				else if (updateDataEntry is IUpdateDataEntrySoftwareUpdater)
				{
					if (!_wnLatestFirmwareUpdaterVersion.HasValue || (updateDataEntry.Version > _wnLatestFirmwareUpdaterVersion.Value))
					{
						_wnLatestFirmwareUpdaterVersion	= updateDataEntry.Version;
					}
				}
			}
		}

		public HashSet<ulong> GetListOfHardwareTypesForManufacturer( ushort _wManufacturerId, Func<bool> _fncDoCancel )
		{
			HashSet<ulong> hsHardwareTypes		= new HashSet<ulong>();

			lock (m_oLock)
			{
				foreach (UpdateContainerFile updateContainerFile in m_updateContainerData.Files)
				{
					if (IsCanceled(_fncDoCancel))
					{
						break;
					}

					if (updateContainerFile.ManufacturerIds.Contains(_wManufacturerId))
					{
						AddHardwareTypes(hsHardwareTypes, updateContainerFile.HardwareTypes);
					}
				}
			}

			return hsHardwareTypes;
		}

		public HashSet<ushort> GetListOfManufacturerIds()
		{
			HashSet<ushort> hsManufacturerIds	= new HashSet<ushort>();

			lock (m_oLock)
			{
				foreach (UpdateContainerFile updateContainerFile in m_updateContainerData.Files)
				{
					hsManufacturerIds.UnionWith(updateContainerFile.ManufacturerIds);
				}
			}

			return hsManufacturerIds;
		}

		/// <summary>
		/// Null when there are no release notes for the version.
		/// </summary>
		public CSMetaDataReleaseNotes GetMetaDataReleaseNotesForDeviceFWVersion( ICSDevice _csDevice, ushort _wFirmwareVersion, string _sLanguageName, Func<bool> _fncDoCancel )
		{
			IUpdateDataEntryReleaseNotes updateDataReleaseNotes = GetUpdateDataWithReleaseNotesForDeviceFWVersion(_csDevice, _wFirmwareVersion, _fncDoCancel);
			if (updateDataReleaseNotes == null)
			{
				return null;
			}

			CSLanguageDependentMetaReleaseNotes releaseNotes = GetReleaseNotesFromMetaReleaseNotes(CreateMetaReleaseNotes(updateDataReleaseNotes), _sLanguageName);
			bool fIsLatestVersion				= (_wFirmwareVersion == GetLatestFirmwareAppVersionForDevice(_csDevice, _fncDoCancel));

			return new CSMetaDataReleaseNotes(updateDataReleaseNotes.SWVersion, releaseNotes, fIsLatestVersion);
		}

		public CSMetaDataReleaseNotes GetMetaDataReleaseNotesForLatestFirmwareVersionForDevice( ICSDevice _csDevice, string _sLanguageName, Func<bool> _fncDoCancel )
		{
			ushort wLatestFirmwareAppVersion	= GetLatestFirmwareAppVersionForDevice(_csDevice, _fncDoCancel);
			if (!CSInterfaceObject.IsValidVersion(wLatestFirmwareAppVersion))
			{
				return null;
			}

			return GetMetaDataReleaseNotesForDeviceFWVersion(_csDevice, wLatestFirmwareAppVersion, _sLanguageName, _fncDoCancel);
		}

		public CSMetaReleaseNotes GetMetaReleaseNotesForDeviceFWVersion( ICSDevice _csDevice, ushort _wFirmwareVersion, Func<bool> _fncDoCancel )
		{
			return CreateMetaReleaseNotes(GetUpdateDataWithReleaseNotesForDeviceFWVersion(_csDevice, _wFirmwareVersion, _fncDoCancel));
		}

		public CSLanguageDependentMetaReleaseNotes GetReleaseNotesForDeviceFWVersion( ICSDevice _csDevice, ushort _wFirmwareVersion, string _sLanguageName, Func<bool> _fncDoCancel )
		{
			return GetReleaseNotesFromMetaReleaseNotes(GetMetaReleaseNotesForDeviceFWVersion(_csDevice, _wFirmwareVersion, _fncDoCancel), _sLanguageName);
		}

		/// <summary>
		/// The language is matched without regard to case; without notes in that language the
		/// English ones are taken, else null.
		/// </summary>
		public CSLanguageDependentMetaReleaseNotes GetReleaseNotesFromMetaReleaseNotes( CSMetaReleaseNotes _metaReleaseNotes, string _sLanguageName )
		{
			if ((_metaReleaseNotes == null) || (_metaReleaseNotes.LanguageDependentMetaReleaseNotesList == null))
			{
				return null;
			}

			CSLanguageDependentMetaReleaseNotes releaseNotesEnglish = null;
			foreach (CSLanguageDependentMetaReleaseNotes releaseNotes in _metaReleaseNotes.LanguageDependentMetaReleaseNotesList)
			{
				if (string.Equals(releaseNotes.LanguageId, _sLanguageName, StringComparison.OrdinalIgnoreCase))
				{
					return releaseNotes;
				}
				if ((releaseNotesEnglish == null) &&
					string.Equals(releaseNotes.LanguageId, CSDLConst.sTWO_LETTER_LANGUAGE_NAME_ENGLISH, StringComparison.OrdinalIgnoreCase))
				{
					releaseNotesEnglish			= releaseNotes;
				}
			}

			return releaseNotesEnglish;
		}

		/// <summary>
		/// The software version of usage "application" of an app entry. Null for a null entry.
		/// </summary>
		public string GetSWVersionFromUpdateData( IUpdateDataEntry _updateData )
		{
			if (_updateData == null)
			{
				return null;
			}

			IUpdateDataEntrySoftware updateDataSoftware = _updateData as IUpdateDataEntrySoftware;
			if ((updateDataSoftware != null) && (updateDataSoftware.SoftwareVersions != null))
			{
				foreach (SoftwareVersion softwareVersion in updateDataSoftware.SoftwareVersions)
				{
					if (softwareVersion.Usage == MetaSoftwareVersion.sUSAGE_APPLICATION)
					{
						return softwareVersion.SWVersion;
					}
				}
			}

			return SoftwareVersion.sDEFAULT_SOFTWARE_VERSION;
		}

		public IUpdateDataEntrySoftwareApp GetUpdateDataWithFirmwareAppForDeviceAndFWVersion( ICSDevice _csDevice, ushort _wFirmwareVersion, Func<bool> _fncDoCancel )
		{
			return GetUpdateDataForDeviceAndVersion<IUpdateDataEntrySoftwareApp>(_csDevice, _wFirmwareVersion, _fncDoCancel);
		}

		public IUpdateDataEntrySoftwareUpdater GetUpdateDataWithFirmwareUpdaterForDeviceAndFWVersion( ICSDevice _csDevice, ushort _wFirmwareVersion, Func<bool> _fncDoCancel )
		{
			return GetUpdateDataForDeviceAndVersion<IUpdateDataEntrySoftwareUpdater>(_csDevice, _wFirmwareVersion, _fncDoCancel);
		}

		public IUpdateDataEntryReleaseNotes GetUpdateDataWithReleaseNotesForDeviceFWVersion( ICSDevice _csDevice, ushort _wFirmwareVersion, Func<bool> _fncDoCancel )
		{
			return GetUpdateDataForDeviceAndVersion<IUpdateDataEntryReleaseNotes>(_csDevice, _wFirmwareVersion, _fncDoCancel);
		}

		public ushort GetVersionWithoutDowndateFlag( ushort _wVersion )
		{
			return UpdateDataEntryBase.GetVersionWithoutDowndateFlag(_wVersion);
		}

		public bool IsFirmwareForDowndate( ushort _wVersion )
		{
			return UpdateDataEntryBase.IsVersionForDowndate(_wVersion);
		}

		public bool IsFirmwareForUpdate( ushort _wVersion )
		{
			return UpdateDataEntryBase.IsVersionForUpdate(_wVersion);
		}

		/// <summary>
		/// Valid when nothing is stored, or when the stored container data can be read and every
		/// update data entry has its data entry. A cancelled check counts as valid.
		/// </summary>
		public bool IsUpdateDataValid( Func<bool> _fncDoCancel )
		{
			lock (m_oLock)
			{
				if (!m_dataManager.ExistsDataEntryByRegExPattern(sREGEX_PATTERN_UPDATE_DATA))
				{
					return true;
				}

				if (ReadUpdateContainerDataWithoutEntryData(m_log, m_dataManager) == null)
				{
					return false;
				}

				foreach (UpdateContainerFile updateContainerFile in m_updateContainerData.Files)
				{
					foreach (UpdateDataEntryBase updateDataEntry in updateContainerFile.UpdateDataEntries)
					{
						if (IsCanceled(_fncDoCancel))
						{
							return true;
						}
						if (!m_dataManager.ExistsDataEntryByName(GetDataEntryName(updateDataEntry)))
						{
							m_log.Warning("Data of update data entry '{0}' (Guid {1}) missing", updateDataEntry.FileName, updateDataEntry.Guid);
							return false;
						}
					}
				}
			}

			return true;
		}

		public bool IsValidFirmwareAppVersionForDevice( ICSDevice _csDevice, ushort _wFirmwareAppVersion, Func<bool> _fncDoCancel )
		{
			return GetUpdateDataWithFirmwareAppForDeviceAndFWVersion(_csDevice, _wFirmwareAppVersion, _fncDoCancel) != null;
		}

		/// <summary>
		/// An equal file already stored is kept when overwriting is off (false is returned), else it
		/// is replaced. The data of each entry is written first, then the container data.
		/// </summary>
		public bool PersistUpdateData( IUpdateContainerFile _updateContainerFile, bool _fOverwriteExisting )
		{
			UpdateContainerFile updateContainerFile = _updateContainerFile as UpdateContainerFile;
			if (updateContainerFile == null)
			{
				return false;
			}

			lock (m_oLock)
			{
				int nIndexExisting				= m_updateContainerData.Files.IndexOf(updateContainerFile);
				if (nIndexExisting >= 0)
				{
					if (!_fOverwriteExisting)
					{
						return false;
					}

					UpdateContainerFile updateContainerFileExisting = m_updateContainerData.Files[nIndexExisting];
					m_updateContainerData.Files.RemoveAt(nIndexExisting);
					foreach (UpdateDataEntryBase updateDataEntry in updateContainerFileExisting.UpdateDataEntries)
					{
						m_dataManager.DeleteDataEntry(GetDataEntryName(updateDataEntry));
					}
				}

				foreach (UpdateDataEntryBase updateDataEntry in updateContainerFile.UpdateDataEntries)
				{
					// An entry without data (image not readable) is stored empty, so it stays
					// complete; using it fails later.
					byte[] baData				= (updateDataEntry.Data != null) ? updateDataEntry.Data : new byte[0];
					if (!m_dataManager.WriteDataEntry(new DataEntry(GetDataEntryName(updateDataEntry), baData), true))
					{
						m_log.Error("Data of update data entry '{0}' not persisted", updateDataEntry.FileName);
						return false;
					}
				}

				m_updateContainerData.Files.Add(updateContainerFile);
				if (!m_dataManager.WriteDataEntry(new DataEntry(sNAME_UPDATE_CONTAINER_DATA, m_updateContainerData.WriteToByteArray()), true))
				{
					m_log.Error("Update container data not persisted");
					m_updateContainerData.Files.Remove(updateContainerFile);
					return false;
				}
			}

			return true;
		}

		#endregion

		#region Private methods

		private static void AddHardwareTypes( HashSet<ulong> _hsHardwareTypes, IHardwareTypes _hardwareTypes )
		{
			foreach (byte[] baHardwareType in _hardwareTypes)
			{
				_hsHardwareTypes.Add(CSHelper.GetLongFromSmallerByteArray(baHardwareType));
			}
		}

		private CSMetaReleaseNotes CreateMetaReleaseNotes( IUpdateDataEntryReleaseNotes _updateDataReleaseNotes )
		{
			if ((_updateDataReleaseNotes == null) || (_updateDataReleaseNotes.Data == null) || (_updateDataReleaseNotes.Data.Length == 0))
			{
				return null;
			}

			try
			{
				using (MemoryStream ms = new MemoryStream(_updateDataReleaseNotes.Data))
				{
					return new CSMetaReleaseNotes(m_log, ms);
				}
			}
			catch (Exception e)
			{
				m_log.Error("Release notes '{0}' not readable: {1}", _updateDataReleaseNotes.FileName, e.Message);
				return null;
			}
		}

		/// <summary>
		/// App entries of the device, each version once (the first one found).
		/// </summary>
		private List<IUpdateDataEntrySoftwareApp> GetFirmwareAppsForDevice( ICSDevice _csDevice, Func<bool> _fncDoCancel )
		{
			List<IUpdateDataEntrySoftwareApp> liFirmwareApps = new List<IUpdateDataEntrySoftwareApp>();
			HashSet<ushort> hsVersions			= new HashSet<ushort>();

			foreach (IUpdateDataEntry updateDataEntry in GetUpdateDataEntriesForDevice(_csDevice, _fncDoCancel))
			{
				IUpdateDataEntrySoftwareApp updateDataApp = updateDataEntry as IUpdateDataEntrySoftwareApp;
				if ((updateDataApp != null) && hsVersions.Add(updateDataApp.Version))
				{
					liFirmwareApps.Add(updateDataApp);
				}
			}

			return liFirmwareApps;
		}

		private T GetUpdateDataForDeviceAndVersion<T>( ICSDevice _csDevice, ushort _wVersion, Func<bool> _fncDoCancel ) where T : class, IUpdateDataEntry
		{
			foreach (IUpdateDataEntry updateDataEntry in GetUpdateDataEntriesForDevice(_csDevice, _fncDoCancel))
			{
				T updateData					= updateDataEntry as T;
				if ((updateData != null) && (updateData.Version == _wVersion))
				{
					return updateData;
				}
			}

			return null;
		}

		/// <summary>
		/// Entries of all container files that belong to the device, in storage order.
		/// </summary>
		private List<IUpdateDataEntry> GetUpdateDataEntriesForDevice( ICSDevice _csDevice, Func<bool> _fncDoCancel )
		{
			List<IUpdateDataEntry> liUpdateDataEntries = new List<IUpdateDataEntry>();
			if ((_csDevice == null) || (_csDevice.Device == null) || (_csDevice.Info == null))
			{
				return liUpdateDataEntries;
			}

			ushort? wnManufacturerId			= _csDevice.GetManufacturerIdFromProductDataBase();
			ulong lHardwareType					= _csDevice.Info.HardwareTypeAsLong;
			IInterfaceObjectDevice interfaceObjectDevice = _csDevice.GetInterfaceObjectDevice(_fncDoCancel);

			lock (m_oLock)
			{
				foreach (UpdateContainerFile updateContainerFile in m_updateContainerData.Files)
				{
					if (IsCanceled(_fncDoCancel))
					{
						break;
					}

					if (IsUpdateContainerFileForDevice(updateContainerFile, wnManufacturerId, lHardwareType, interfaceObjectDevice))
					{
						liUpdateDataEntries.AddRange(updateContainerFile.UpdateDataEntries);
					}
				}
			}

			return liUpdateDataEntries;
		}

		/// <summary>
		/// The hardware version is compared only once the device object has been read.
		/// </summary>
		private static bool IsUpdateContainerFileForDevice( IUpdateContainerFile _updateContainerFile, ushort? _wnManufacturerId, ulong _lHardwareType, IInterfaceObjectDevice _interfaceObjectDevice )
		{
			if (!_wnManufacturerId.HasValue || !_updateContainerFile.ManufacturerIds.Contains(_wnManufacturerId.Value))
			{
				return false;
			}

			if ((_interfaceObjectDevice != null) && (_interfaceObjectDevice.HardwareVersion != _updateContainerFile.HardwareVersion))
			{
				return false;
			}

			foreach (byte[] baHardwareType in _updateContainerFile.HardwareTypes)
			{
				if (CSHelper.GetLongFromSmallerByteArray(baHardwareType) == _lHardwareType)
				{
					return true;
				}
			}

			return false;
		}

		#endregion
	}
}
