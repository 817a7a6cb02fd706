/*
 * Turns an update archive on disk into an IUpdateContainerFile and hands it to an
 * IUpdateDataManager, either to check whether it already exists or to persist it.
 * GenerateUpdateContainerFileFromUpdateFile opens the file as a zip and parses the entries
 * Releasenotes.xml and Meta_Update.xml. Only when both parse does it build the container:
 * manufacturer ids, hardware types, then one entry per described update file, with each image
 * decoded from an S-record entry of the same archive. Application files also get a release-notes
 * entry holding the raw release-notes XML. Failures while reading the archive are logged and
 * returned as null or false instead of being thrown.
 */
using DranoTra.Ets.Sdk.Project;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Resources;
using System.Windows;

namespace Dratalix.CS.ServiceApp
{
    /// <summary>
    /// <para>Enabling to handle all necessary update data for one application type from a dedicated update file container</para>
    /// </summary>
    public sealed class CSUpdateFileManager : IUpdateFileManager
    {
        #region Constructors

        /// <summary>
        /// Every dependency is checked before any field is set, and _etsInfo.AppId must already be
        /// non-empty; otherwise construction throws.
        /// </summary>
        public CSUpdateFileManager(
            ILogger _log,
            IEtsInfo _etsInfo,
            IProject _project,
            Dratalix.CS.ServiceApp.Data.IUpdateDataManager _updateDataManager)
        {
            if (_log == null)
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_log"));
            }
            if (_etsInfo == null)
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_etsInfo"));
            }
            if (_project == null)
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_project"));
            }
            if (_updateDataManager == null)
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_updateDataManager"));
            }

            if (string.IsNullOrEmpty(_etsInfo.AppId))
            {
                throw new InvalidOperationException(string.Format("Incorrect property. ['{0}.{1}' is 'null' or empty, but it must be initialized before]", "_etsInfo", "AppId"));
            }

            m_log = _log;
            m_etsInfo = _etsInfo;
            m_project = _project;
            m_updateDataManager = _updateDataManager;
        }
        #endregion Constructors

        #region Constants

        public static string sFILE_EXT_SEPARATOR = ".";

        public static string sFILE_EXT_ZIP = "zip";

        /// <summary>
        /// Static initializers run in textual order, so the two fields above are assigned before
        /// this one is built from them: "." + "zip" = ".zip".
        /// </summary>
        public static string sFILE_EXT_ZIP_SEP = sFILE_EXT_SEPARATOR + sFILE_EXT_ZIP;

        private static string sLOG_ERROR_GENERATE_UPDATE_DATA = "Error while generating list of update data: \"{0}\"";

        private static string sLOG_ERROR_GET_ENTRY_FROM_ZIP_ARCHIV = "Error while getting entry from zip archive: \"{0}\"";
        #endregion Constants

        #region Enums

        /// <summary>
        /// GetFileType returns only ftNone, ftFirmwareApp or ftFirmwareUpdater.
        /// </summary>
        public enum EnumFileType
        {
            ftNone = 0,

            ftFirmwareApp = 1,

            ftFirmwareUpdater = 2,

            ftReleaseNotes = 3,
        }
        #endregion Enums

        #region Delegates & Events

        #region Update Files Cache Changed Event

        /// <summary>
        /// <para>Use this type for the event handler.</para>
        /// </summary>
        /// <param name="sender">
        /// <para>Reference to the object which raises the event (i.e. to the instance itself).</para>
        /// </param>
        /// <param name="e">
        /// <para>Event data.</para>
        /// </param>
        public delegate void UpdateFilesCacheChangedEventHandler(object sender, NotifyCollectionChangedEventArgs e);

        #endregion Update Files Cache Changed Event
        #endregion Delegates & Events

        #region Methods

        #region API Methods
        #region APIM DeleteTempUpdateFiles

        public void DeleteTempUpdateFiles()
        { // Why this? -> It isn't necessary to keep the temp files from last try, cause we always create new ones
            CSHelper.ClearDirectory(CSDLConst.sDOWNLOAD_DATA_FOLDER);
        }
        #endregion APIM

        #region APIM ExistsDataOfUpdateFile

        /// <summary>
        /// Builds the complete container, decoding every image, only to ask the data manager
        /// whether it is already known. An unreadable archive gives false, the same answer as an
        /// unknown container.
        /// </summary>
        public bool ExistsDataOfUpdateFile(
            string _sUpdateFilePath)
        {
            bool bRet = false;

            IUpdateContainerFile updateContainerFile = GenerateUpdateData(_sUpdateFilePath);
            if (updateContainerFile != null)
            {
                bRet = m_updateDataManager.ExistsUpdateContainerFile(updateContainerFile);
            }

            return bRet;
        }
        #endregion APIM

        #region APIM GenerateAndPersistUpdateData

        /// <summary>
        /// Returns false if the archive cannot be turned into a container, or if the data manager
        /// reports that persisting failed.
        /// </summary>
        public bool GenerateAndPersistUpdateData(
            string _sUpdateFilePath)
        {
            bool bRet = false;

            IUpdateContainerFile updateContainerFile = GenerateUpdateData(_sUpdateFilePath);
            if (updateContainerFile != null)
            {
                bRet = PersistUpdateData(updateContainerFile);
            }

            return bRet;
        }
        #endregion APIM GenerateAndPersistUpdateData

        #region APIM GenerateUpdateData

        /// <summary>
        /// Returns null on any failure. The inner method assigns the reference only after a fully
        /// successful build, so its bool result is not needed here.
        /// </summary>
        public IUpdateContainerFile GenerateUpdateData(
            string _sUpdateFilePath)
        {
            IUpdateContainerFile updateContainerFile = null;

            GenerateUpdateContainerFileFromUpdateFile(_sUpdateFilePath, ref updateContainerFile);

            return updateContainerFile;
        }
        #endregion APIM GenerateUpdateData

        #region APIM PersistUpdateFiles

        /// <summary>
        /// Null or empty input gives false without touching the data manager. Otherwise every
        /// container is tried, even after a failure, and the result is true if at least one was
        /// persisted. With three containers where only the second fails, two are stored and true is
        /// returned.
        /// </summary>
        public bool PersistUpdateContainerFiles(
            List<IUpdateContainerFile> _liUpdateContainerFiles)
        {
            if (_liUpdateContainerFiles == null)
            {
                return false;
            }
            else if (_liUpdateContainerFiles.Count == 0)
            {
                return false;
            }

            bool bRet = false;

            foreach (IUpdateContainerFile updateContainerFile in _liUpdateContainerFiles)
            {
                if (PersistUpdateData(updateContainerFile))
                {
                    m_log.Report("Update container persisted. Data: '{0}'", updateContainerFile.ToString());
                    bRet = true;
                }
                else
                {
                    m_log.Report("Update container not persisted. Data: '{0}'", updateContainerFile.ToString());
                }
            }

            return bRet;
        }
        #endregion APIM PersistUpdateFiles
        #endregion API Methods

        #region PRIVATE Methods

        #region Update Data Creation

        /// <summary>
        /// Both XML descriptions must be present and must parse; if either is missing, the
        /// reference stays untouched and the method returns false. Exceptions from opening the file
        /// or reading the archive are logged, not thrown.
        /// </summary>
        private bool GenerateUpdateContainerFileFromUpdateFile(string _sUpdateFilePath, ref IUpdateContainerFile _updateContainerFile)
        {
            bool bRet = false;

            FileStream fsUpdateFile = null;
            try
            {
                fsUpdateFile = new FileStream(_sUpdateFilePath, FileMode.Open, FileAccess.Read);
                using (var zipIn = new ZipArchive(fsUpdateFile, ZipArchiveMode.Read))
                {
                    // The archive now owns the stream and disposes it. Clearing the local keeps
                    // the finally block from closing the stream a second time. If the ZipArchive
                    // constructor throws, for example on a file that is not a zip, the local is
                    // still set and the finally block closes it.
                    fsUpdateFile = null;

                    CSMetaReleaseNotes metaReleaseNotes = CreateMetaReleaseNotesFromZipArchive(zipIn, CSMetaReleaseNotes.sFILE_NAME);
                    CSMetaUpdateData metaUpdateData = CreateMetaUpdateDataFromZipArchive(zipIn, CSMetaUpdateData.sFILE_NAME);
                    
                    if ((metaUpdateData != null) &&
                        (metaReleaseNotes != null))
                    { // Important information available ... so go process it
                        bRet = CreateUpdateContainerFileFromMetaUpdateDataAndReleaseNotes(zipIn, metaUpdateData, metaReleaseNotes, out _updateContainerFile);
                    }
                }
            }
            catch (Exception e)
            {
                m_log.Error(sLOG_ERROR_GENERATE_UPDATE_DATA, e.Message);
            }
            finally
            {
                if (fsUpdateFile != null)
                {
                    fsUpdateFile.Close();
                }
            }

            return bRet;
        }

        /// <summary>
        /// Returns null when no entry has exactly this name, or when CSMetaUpdateData throws while
        /// parsing; the error is logged.
        /// </summary>
        private CSMetaUpdateData CreateMetaUpdateDataFromZipArchive(
            ZipArchive _zipArchive,
            string _sFilePath)
    {
        CSMetaUpdateData metaUpdateData = null;

        try
        {
            var zipUpdateXML = _zipArchive.GetEntry(_sFilePath);

            if (zipUpdateXML != null)
            {
                // The capacity is the entry's uncompressed length cast to int, so the copy fits
                // without growing the buffer.
                using (MemoryStream mem = new MemoryStream((int)zipUpdateXML.Length))
                {
                    zipUpdateXML.Open().CopyTo(mem);
                    // Required here because CSMetaUpdateData reads from the current position and
                    // does not rewind. Without this line the reader would start at the end of the
                    // copied data.
                    mem.Position = 0;
                    metaUpdateData = new CSMetaUpdateData(m_log, mem);
                }
            }
        }
        catch (Exception e)
        {
            m_log.Error(sLOG_ERROR_GET_ENTRY_FROM_ZIP_ARCHIV, e.Message);
        }

        return metaUpdateData;
}
/// <summary>
/// Follows the same steps as the update-data loader. Data stays usable after the using block,
/// because CSMetaReleaseNotes copies the bytes with ToArray.
/// </summary>
private CSMetaReleaseNotes CreateMetaReleaseNotesFromZipArchive(
            ZipArchive _zipArchive,
            string _sFilePath)
        {
            CSMetaReleaseNotes metaReleaseNotes = null;

            try
            {
            var zipUpdateXML = _zipArchive.GetEntry(_sFilePath);

            if (zipUpdateXML != null)
            {
                using (MemoryStream mem = new MemoryStream((int)zipUpdateXML.Length))
                {
                    zipUpdateXML.Open().CopyTo(mem);
                    mem.Position = 0; // Reset Stream

                    metaReleaseNotes = new CSMetaReleaseNotes(m_log, mem);
                }
            }
            }
            catch (Exception e)
            {
                m_log.Error(sLOG_ERROR_GET_ENTRY_FROM_ZIP_ARCHIV, e.Message);
            }

            return metaReleaseNotes;
        }

        /// <summary>
        /// Returns the bytes produced by the S-record decoder for the named entry. Returns null
        /// when the entry is missing or anything throws, and callers treat null as a failed
        /// container.
        /// </summary>
        private byte[] GetUpdateFileDataFromZipArchive(
            ZipArchive _zipArchive,
            string _sFilePath)
        {
            byte[] baUpdateFileData = null;

            try
            {
                var zipUpdateImage = _zipArchive.GetEntry(_sFilePath);

            if (zipUpdateImage != null)
            {
                using (MemoryStream mem = new MemoryStream((int)zipUpdateImage.Length))
                {
                    zipUpdateImage.Open().CopyTo(mem);
                    mem.Position = 0; // Reset Stream

                    baUpdateFileData = SRecord.CreateByteArrayWithDataFromSRecFileAsMemoryStream(mem);
                }
            }
            }
            catch (Exception e)
            {
            m_log.Error(sLOG_ERROR_GET_ENTRY_FROM_ZIP_ARCHIV, e.Message);
            }

            return baUpdateFileData;
        }

        /// <summary>
        /// Fills a fresh container in three stages and stops at the first failure. The out
        /// reference is set only when all stages succeed, so callers never receive a partly filled
        /// container.
        /// </summary>
        private bool CreateUpdateContainerFileFromMetaUpdateDataAndReleaseNotes(ZipArchive _zipArchive, CSMetaUpdateData _metaUpdateData, CSMetaReleaseNotes _metaReleaseNotes, out IUpdateContainerFile updateContainerFile)
        {
            bool bRet = true;

            updateContainerFile = null;

            IUpdateContainerFile newUpdateContainerFile  = new UpdateContainerFile(_metaUpdateData.HardwareVersion);

            foreach (UInt16 wManufacturerId in _metaUpdateData.Manufacturers)
            {
                // Any Add that reports false aborts the build and skips the later stages.
                bRet = newUpdateContainerFile.ManufacturerIds.Add(wManufacturerId);
                if (!bRet)
                {
                    break;
                }
            }
            if (bRet)
            {
                foreach (byte[] baHWType in _metaUpdateData.HWTypes)
                {
                    bRet = newUpdateContainerFile.HardwareTypes.Add(baHWType);
                    if (!bRet)
                    {
                        break;
                    }
                }
            }
            if (bRet)
            {
                foreach (MetaUpdateFileInfo updateFileInfo in _metaUpdateData.UpdateFileInfo)
                {
                    // Files whose versions name neither application nor updater (GetFileType gives
                    // ftNone) are skipped without failing the container.
                    CSUpdateFileManager.EnumFileType eFileType = GetFileType(updateFileInfo);
                    if (eFileType == CSUpdateFileManager.EnumFileType.ftFirmwareApp)
                    {
                        IUpdateDataEntrySoftwareApp updateDataEntrySoftwareApp = CreateUpdateDataEntrySoftwareApp(_zipArchive, updateFileInfo);
                        // The software-version string comes from the data manager and goes into
                        // the release-notes entry. It is requested only when the app entry exists;
                        // otherwise it is null.
                        string sSWVersion = (updateDataEntrySoftwareApp != null) ? m_updateDataManager.GetSWVersionFromUpdateData(updateDataEntrySoftwareApp) : null;
                        IUpdateDataEntryReleaseNotes updateDataEntryReleaseNotes = CreateUpdateDataEntryReleaseNotes(_metaReleaseNotes, updateFileInfo.Version, sSWVersion);
                        // Each application file adds two entries, the app entry first and then the
                        // release notes. If either one is missing, nothing from this file is added
                        // and the build fails.
                        if ((updateDataEntrySoftwareApp == null) ||
                            (updateDataEntryReleaseNotes == null))
                        {
                            bRet = false;
                            break;
                        }
                        newUpdateContainerFile.UpdateDataEntries.Add(updateDataEntrySoftwareApp);
                        newUpdateContainerFile.UpdateDataEntries.Add(updateDataEntryReleaseNotes);
                    }
                    else if (eFileType == CSUpdateFileManager.EnumFileType.ftFirmwareUpdater)
                    {
                        // Updater files add a single entry and no release notes.
                        IUpdateDataEntrySoftwareUpdater updateDataEntrySoftwareUpdater = CreateUpdateDataEntrySoftwareUpdater(_zipArchive, updateFileInfo);
                        if (updateDataEntrySoftwareUpdater == null)
                        {
                            bRet = false;
                            break;
                        }
                        newUpdateContainerFile.UpdateDataEntries.Add(updateDataEntrySoftwareUpdater);
                    }
                }
            }
            if (bRet)
            {
                updateContainerFile = newUpdateContainerFile;
            }

            return bRet;
        }

        private IUpdateDataEntrySoftwareApp CreateUpdateDataEntrySoftwareApp(ZipArchive _zipArchive, MetaUpdateFileInfo _muFileInfo)
        {
            // Software versions are copied in document order, and the list may be empty.
            ISoftwareVersions swVersions = new SoftwareVersions();
            foreach (MetaSoftwareVersion swVersion in _muFileInfo.SWVersion)
            {
                ISoftwareVersion newSwVersion = new SoftwareVersion(swVersion.Usage, swVersion.Version);
                swVersions.Add(newSwVersion);
            }
            // A missing or unreadable image gives null data, and then no entry is returned, so
            // the container fails.
            byte[] baUpdateFileData = GetUpdateFileDataFromZipArchive(_zipArchive, _muFileInfo.FileName);
            if (baUpdateFileData == null)
            {
                return null;
            }

            return new UpdateDataEntrySoftwareApp(_muFileInfo.FileName, _muFileInfo.Version, _muFileInfo.InterfaceObjectIndex,
                _muFileInfo.InterfaceObjectType, _muFileInfo.Category, _muFileInfo.ProcessingOrder, _muFileInfo.EtsCommissioning,
                _muFileInfo.SchemaVersion, _muFileInfo.ActivationDuration, swVersions, baUpdateFileData);
        }

        private IUpdateDataEntrySoftwareUpdater CreateUpdateDataEntrySoftwareUpdater(ZipArchive _zipArchive, MetaUpdateFileInfo _muFileInfo)
        {
            ISoftwareVersions swVersions = new SoftwareVersions();
            foreach (MetaSoftwareVersion swVersion in _muFileInfo.SWVersion)
            {
                ISoftwareVersion newSwVersion = new SoftwareVersion(swVersion.Usage, swVersion.Version);
                swVersions.Add(newSwVersion);
            }
            byte[] baUpdateFileData = GetUpdateFileDataFromZipArchive(_zipArchive, _muFileInfo.FileName);
            if (baUpdateFileData == null)
            {
                return null;
            }

            // Unlike the app entry, this entry does not receive the category, commissioning flag,
            // schema version or activation duration.
            return new UpdateDataEntrySoftwareUpdater(_muFileInfo.FileName, _muFileInfo.Version, _muFileInfo.InterfaceObjectIndex,
                _muFileInfo.InterfaceObjectType, _muFileInfo.ProcessingOrder, swVersions, baUpdateFileData);
        }

        /// <summary>
        /// The payload is the whole release-notes XML as loaded, with every language, not the
        /// parsed lists. Every application file in one container gets the same byte array
        /// reference.
        /// </summary>
        private IUpdateDataEntryReleaseNotes CreateUpdateDataEntryReleaseNotes(CSMetaReleaseNotes _metaReleaseNotes, UInt16 _wVersion, string _sSoftwareVersion)
        {
            byte[] baReleaseNotesData = _metaReleaseNotes.Data;
            // This literal has the same value as CSMetaReleaseNotes.sFILE_NAME.
            return new UpdateDataEntryReleaseNotes("Releasenotes.xml", _wVersion, _sSoftwareVersion, baReleaseNotesData);
        }

        /// <summary>
        /// The first SWVersion whose usage is application or updater decides the type, and later
        /// ones are not looked at. Usages [stack, updater, application] give ftFirmwareUpdater, and
        /// an empty list gives ftNone.
        /// </summary>
        private EnumFileType GetFileType(MetaUpdateFileInfo _muFileInfo)
        {
            EnumFileType eRet = EnumFileType.ftNone;

            foreach (MetaSoftwareVersion swVersion in _muFileInfo.SWVersion)
            {
                if (swVersion.Usage == MetaSoftwareVersion.sUSAGE_APPLICATION)
                {
                    eRet = EnumFileType.ftFirmwareApp;
                    break;
                }
                else if (swVersion.Usage == MetaSoftwareVersion.sUSAGE_UPDATER)
                {
                    eRet = EnumFileType.ftFirmwareUpdater;
                    break;
                }
            }

            return eRet;
        }

        private bool PersistUpdateData(IUpdateContainerFile _updateContainerFile)
        {
            // Both persist paths of this class come through here, always passing false as the
            // second argument.
            return m_updateDataManager.PersistUpdateData(_updateContainerFile, false);
        }
        #endregion Update Data Creation
        #endregion PRIVATE Methods
        #endregion Methods

        #region Member Vars

        #region Client Data Vars
        
        private ILogger m_log;

        private IEtsInfo m_etsInfo;

        private IProject m_project;

        private Dratalix.CS.ServiceApp.Data.IUpdateDataManager m_updateDataManager;
        #endregion Client Data Vars
        #endregion Member Vars

        #region Properties

        private string AppId
        {
            get
            {
                return m_etsInfo.AppId;
            }
        }
        #endregion Properties
    }
}
