using System;
using System.Linq;

namespace Dratalix.CS.ServiceApp
{
    /// <summary>
    /// Central holder of compile-time limits, timing values, folder names and the fixed log, report
    /// and device-management texts. Many report texts are built by const concatenation, so changing
    /// a shared piece changes every text built from it.
    /// </summary>
    public class CSDLConst
    {

        
        /// <summary>
        /// Minimale APDU-Länge
        /// </summary>
        public const int nMIN_APDU_LENGTH = 15;
        /// <summary>
        /// Maximale APDU-Länge unsicheres Konfigurieren
        /// </summary>
        public const int nMAX_APDU_LENGTH = 233;

        /// <summary>
        /// Die im erweiterten Blockformat zulässige Anzahl von Bytes für die Übertragung einer Nutzinformation in einem Block.
        /// Damit werden die 233 Byte auf variable Längen aus einem Byte-Array (z.B. aus einer Datei) gebracht.
        /// (MaximumBlockSize ist eine dynamische Information des DHC)    
        /// </summary>
        public const int nMAX_BLOCK_SIZE = 233;


        /// <summary>
        /// MaxApduLength Sicher-Reduzierung
        /// </summary>
        public const int nMAX_APDU_LENGTH_REDUCTION_SEC = 18;

        /// <summary>
        /// MaxApduLength Unsicher-Reduzierung
        /// </summary>
        public const int nMAX_APDU_LENGTH_REDUCTION_UNSEC = 5;

        /// <summary>
        /// Maximale Versuche MemWrite-Abfolge zu starten
        /// </summary>
        public const int nMAX_TRYS_WRITING = 3;

        /// <summary>
        /// Maximale Anzahl von Loadstate-Polls.
        /// </summary>
        public const int nMAX_COUNT_LOADSTATE_POLLS = 60;

        /// <summary>
        /// Wartezeit zwischen zwei Loadstate-Polls.
        /// </summary>
        public const int nWAIT_TIME_BETWEEN_LOADSTATE_POLLS = 1000;

        /// <summary> Maske Area </summary>
        public const ushort wMASK_AREA_ADDRESS = 0xF000;

        /// <summary> Maske Line </summary>
        public const ushort wMASK_LINE_ADDRESS = 0x0F00;

        /// <summary> Maske Device Address </summary>
        public const ushort wMASK_DEVICE_ADDRESS = 0x00FF;

        /// <summary>
        /// Niedrige Priorität bei Kommunikation -> Wartezeit in ms
        /// </summary>
        public const uint nLOW_PRIORITY_DELAY = 100;
        /// <summary>
        /// Hohe Priorität
        /// </summary>
        public const uint nHIGH_PRIORITY = 0;
        /// <summary>
        /// Initiale Priorität für den Downloader service
        /// </summary>
        public const uint nINITIAL_PRIORITY = 0;

        /// <summary>
        /// Die Wartezeit bei niedriger Priorität wird mit diesem Faktor (&gt;1.0) multipliziert, um mehr Zeit am Anfang des Downloads zu lassen.
        /// </summary>
        public const double dLOW_PRIO_FACTOR = 1.2;


        /// <summary>
        /// Die Schrittweite (fortschritte pro F/X% Angaben) wird hiermit gesteuert.
        /// </summary>
        public const ulong uiSTEP_WIDTH = 1;

        /// <summary>
        /// Hier wird die Anzahl der zu unterdrückenden Fortschrittsnachrichten am Anfang des Downloads 
        /// confiugiert. Dieser Faktor multipliziert mit der Schrittweite führen zu einem Startdateil von xx% 
        /// im Fortschrittsfenster.
        /// </summary>
        public const ulong uiNUMBER_OF_SUPPRESSED_PROGRESS_MESSAGES = 4;

        /// <summary>
        /// Der Standard Downloadtype.
        /// </summary>
        public const EnumDownloadType eINITIAL_DOWNLOAD_TYPE = EnumDownloadType.dtLoadAndActivate;

        /// <summary>
        /// Als Standardgeschwindigkeit für die Übertragung wird 450 Bytes/Sekunde angenommen, 
        /// obwohl die Applikation normalerweise 600-700 Bytes/Sekunde im Mittel erreicht. 
        /// Dieser Wert wird immer dann benutzt, wenn die Geschwindigkeit nicht meßbar ist, weil der 
        /// Downloader nur auf einen kleinen Bereich des Speichers zugreift (Kernel läuft bereits).
        /// </summary>
        public const double dDEFAULT_TRANSMISSION_SPEED = 450; //in bytes/second

        /// <summary>
        /// 60000 ms is 60 seconds.
        /// </summary>
        public const int nDEFAULT_TIMEOUT_AFTER_DO_CANCEL_AND_WAIT_FOR_COMPLETED_IN_MILLIS_DEVICE_ACCESS = 60000;


        /// <summary>
        /// Der Platzhalter für den Herstellernamen im AppData-Pfad
        /// </summary>
        public const string sAPPDATA_MANUFACTURER_SUBFOLDER_PLACEHOLDER = "<manufacturer>";

        /// <summary>
        /// Der Herstellername im AppData-Pfad
        /// </summary>
        public const string sAPPDATA_MANUFACTURER_SUBFOLDER = "Dratalix GmbH";

        /// <summary>
        /// Der Name des Serviceordners unter dem Hersteller im AppData-Ordner
        /// </summary>
        private const string sAPPDATA_SERVICE_APP_SUBFOLDER = "ServiceApp";

        /// <summary>
        /// DownloadDataFolder
        /// </summary>
        public static string sDOWNLOAD_DATA_FOLDER = System.IO.Path.Combine(
                                                        System.Environment.GetFolderPath(
                                                           Environment.SpecialFolder.LocalApplicationData), 
                                                           CSDLConst.sAPPDATA_MANUFACTURER_SUBFOLDER, 
                                                           CSDLConst.sAPPDATA_SERVICE_APP_SUBFOLDER);

        /// <summary>
        /// DownloadDataFolder for cloud update
        /// </summary>
        public const string sHOST_PLACEHOLDER = "<hostname>";
        /// <summary>
        /// Base address for the cloud update files; the host placeholder above is a separate token
        /// and does not appear in this address.
        /// </summary>
        public const string sURI_UPDATE_FOLDER = @"https://www.dratalix.example/dataserv/Update";
        /// <summary>
        /// Plain file name with no folder part.
        /// </summary>
        public const string sFILE_NAME_UPDATE_LIST = @"Updatelist.txt";

        #region Help
        /// <summary>
        /// These codes are also spliced into the help folder paths below, so changing one also
        /// changes where that language's help is looked up.
        /// </summary>
        public const string sTWO_LETTER_LANGUAGE_NAME_GERMAN = "de";
        public const string sTWO_LETTER_LANGUAGE_NAME_ENGLISH = "en";
        public const string sTWO_LETTER_LANGUAGE_NAME_FRENCH = "fr";
        /// <summary>
        /// The trailing backslash lets a file name be appended directly, e.g. "help\" +
        /// "index.html" gives "help\index.html".
        /// </summary>
        public const string sRELATIVE_HELP_FOLDER = @"help\";
        /// <summary>
        /// Const concatenation gives "help\en-US\"; with sHELP_INDEX_HTML appended this becomes
        /// "help\en-US\index.html".
        /// </summary>
        public const string sRELATIVE_HELP_FOLDER_ENGLISH = @"help\" + sTWO_LETTER_LANGUAGE_NAME_ENGLISH + "-US" + "\\";
        /// <summary>
        /// Gives "help\de-DE\".
        /// </summary>
        public const string sRELATIVE_HELP_FOLDER_GERMAN = @"help\" + sTWO_LETTER_LANGUAGE_NAME_GERMAN + "-DE" + "\\";
        /// <summary>
        /// Gives "help\fr-FR\".
        /// </summary>
        public const string sRELATIVE_HELP_FOLDER_FRENCH = @"help\" + sTWO_LETTER_LANGUAGE_NAME_FRENCH + "-FR" + "\\";
        public const string sHELP_INDEX_HTML = @"index.html";
        #endregion


        #region Log-Konstanten
        //----------------------------------------------------------
        //  Logger - Konstanten
        //----------------------------------------------------------
        // IMPORTANT !!!
        // Never swap the LOG_ENTRIES - In log we look for a (unique) text to detect which category of error
        // happened. If in another category we find the entry also then we get a bug!
        // --> Add new LOG_ENTRIES at the end!!!
        
        /// <summary>
        /// Fehler beim Deserialisieren der Konfiguration
        /// </summary>
        public const string sLOG_ERROR_DESERIALIZING_CONFIGURATION = "Error deserializing configuration '{0}'";

        /// <summary>
        /// Fehler beim Lesen der Konfiguration
        /// </summary>
        public const string sLOG_ERROR_READING_CONFIGURATION = "Error reading configuration '{0}'";

        /// <summary>
        /// Fehler beim Schreiben der Konfiguration
        /// </summary>
        public const string sLOG_ERROR_WRITING_CONFIGURATION = "Error writing configuration '{0}'";

        /// <summary>
        /// Per the rule above, a log text must not occur inside another category's text, because
        /// log categories are detected by searching for it.
        /// </summary>
        public const string sLOG_ERROR_READING_UPDATE_CONTAINER_DATA = "Error reading update container data '{0}'";

        public const string sLOG_ERROR_WRITING_UPDATE_CONTAINER_DATA = "Error writing update container data '{0}'";

        public const string sLOG_ERROR_OCCURRED_DURING_MANUAL_FIRMWARE_IMPORT = "Error occurred during manual firmware import '{0}'";

        public const string sLOG_ERROR_SETTING_MAXUSEDAPDULENGTH_TO_MAXAPDULENGTH = "Setting MaxUsedApduLength to MaxApduLength ({0})";

        public const string sLOG_ERROR_WHILE_SETTING_MAXUSEDAPDULENGTH = "Error while setting MaxUsedApduLength to {0}: {1}";

        /// <summary>
        /// This text is the leading part of the CALLED, START, END and END_RETURN_VALUE texts
        /// below, so a search for it alone also matches those entries.
        /// </summary>
        public const string sLOG_FUNCTION = "Function '{0}.{1}(...)'";

        /// <summary>
        /// Funktionsaufruf Logmeldung
        /// </summary>
        public const string sLOG_FUNCTION_CALLED = "Function '{0}.{1}(...)' called";

        /// <summary>
        /// {0} and {1} follow the same order as in sLOG_FUNCTION.
        /// </summary>
        public const string sLOG_FUNCTION_START = "Function '{0}.{1}(...)' Start";

        public const string sLOG_FUNCTION_END = "Function '{0}.{1}(...)' End";

        /// <summary>
        /// Adds a third placeholder, {2}, for the return value, so callers must pass three
        /// arguments.
        /// </summary>
        public const string sLOG_FUNCTION_END_RETURN_VALUE = "Function '{0}.{1}(...)' End; Return value: {2}";

        public const string sLOG_ETS_VERSION = "ETS version: {0}";

        public const string sLOG_ERROR_ETS_VERSION_NOT_DETECTED = "Couldn't detect ETS version";
        #endregion //Log-Konstanten
        #region Report-Konstanten

        //----------------------------------------------------------
        //  Report - Konstanten
        //----------------------------------------------------------

        #region Formatter
        public const string sREPORT_FORMAT_TIME = @"HH:mm:ss";

        /// <summary>
        /// Day first with 24-hour time, e.g. "05.03.2021 14:07:09".
        /// </summary>
        public const string sREPORT_FORMAT_DATE_TIME = @"dd.MM.yyyy HH:mm:ss";
        #endregion Formatter

        #region Reason-Messages

        /// <summary>
        /// Version Konflikt
        /// </summary>
        public const string sREPORT_ERROR_ETS_VERSION_CONFLICT = "Version conflict. [Expected ETS version={0}; Actual ETS version={1}]";

        /// <summary>
        /// Abbruch durch User
        /// </summary>
        public const string sREPORT_ERROR_REASON_CANCEL = "Canceled by user";

        /// <summary>
        /// Maskenversion passt nicht
        /// </summary>
        public const string sREPORT_ERROR_REASON_MASKVERSION = "Invalid mask version";

        /// <summary>
        /// Hardwaretyp passt nicht
        /// </summary>
        public const string sREPORT_ERROR_REASON_HARDWARE_TYPE = "Invalid hardware type";
        /// <summary>
        /// Hardwaretyp passt nicht und wird ignoriert 
        /// </summary>
        public const string sREPORT_ERROR_REASON_HARDWARE_TYPE_IGNORED = "Invalid hardware type ignored";

        /// <summary>
        /// Hersteller ID passt nicht
        /// </summary>
        public const string sREPORT_ERROR_REASON_MANUFACTURER_ID = "Invalid manufacturer id";

        /// <summary>
        /// Hersteller ID, Applikation oder -version passt nicht
        /// </summary>
        public const string sREPORT_ERROR_REASON_MANUFACTURER_APP_VERSION = "Invalid app manufacturer id, application or application version";


        /// <summary>
        /// Allgemeiner Abbruchgrund
        /// </summary>
        public const string sREPORT_ERROR_REASON_COMMON = "Check individual address, KNX connection or device";

        /// <summary>
        /// Abbruch weil keine Individualadresse zugewiesen wurde
        /// </summary>
        public const string sREPORT_ERROR_REASON_NO_INDIVIDUAL_ADDRESS = "No individual address assigned";

        /// <summary>
        /// Abbruch weil keine Firmwaredaten zum Download vorhanden sind
        /// </summary>
        public const string sREPORT_ERROR_REASON_NO_FIRMWARE_DATA_FOR_DEVICE = "There are no firmware data for the device";


        #endregion Reason-Messages

        #region Postfix - Messages
        /// <summary>
        /// The postfix starts at {1} because every prefix it is joined to already uses {0} for the
        /// device. Appending it to a text without {0} would leave a gap in the numbering.
        /// </summary>
        private const string sREPORT_POST_FIX_ERROR = @" - error - {1}";

        /// <summary>
        /// Same {1} numbering as the plain error postfix.
        /// </summary>
        private const string sREPORT_POST_FIX_ERROR_DMGMT = @" - error devicemanagement - {1}";

        /// <summary>
        /// Same {1} numbering as the plain error postfix.
        /// </summary>
        private const string sREPORT_POST_FIX_ERROR_INVALID_LOADSTATE = @" - error invalid loadstate - {1}";

        /// <summary>
        /// Same {1} numbering as the plain error postfix.
        /// </summary>
        private const string sREPORT_POST_FIX_ERROR_UNKNOWN_LOADSTATE = @" - error unknown loadstate - {1}";

        /// <summary>
        /// Has no placeholder, so the success texts take only the device argument {0}.
        /// </summary>
        private const string sREPORT_POST_FIX_SUCCESS = @" - success";
        #endregion Postfix - Messages


        /// <summary>
        /// sREPORT_ENTRY_APP_LOADED
        /// </summary>
        public const string sREPORT_ENTRY_APP_LOADED = "App loaded";

        /// <summary>
        /// sREPORT_ENTRY_APP_ERROR
        /// </summary>
        public const string sREPORT_ENTRY_APP_ERROR = "App error occured {0}";

        /// <summary>
        /// Built with string.Format, which a const cannot be. The resulting value is "App info -
        /// User canceled app closing", the same text sREPORT_ENTRY_APP_INFO produces for that
        /// argument.
        /// </summary>
        public static readonly string sREPORT_ENTRY_APP_INFO_USER_CANCELED_APP_CLOSING = string.Format("App info - {0}", "User canceled app closing");

        public const string sREPORT_ENTRY_APP_INFO = "App info - {0}";

        public const string sREPORT_ENTRY_APP_CLOSED = "App closed";

        public const string sREPORT_ENTRY_CHECK_DEVICE_PROPERTY_ERROR = "Device property not valid - device {0} - {1}";

        public const string sREPORT_ENTRY_CHECK_DEVICE_STARTED = "Check device start - device {0}";

        public const string sREPORT_ENTRY_CHECK_DEVICE_FINISHED = "Check device finish - device {0}";        
        
        /// <summary>
        /// Concatenation gives "Check device finish - device {0} - error - {1}", so this text takes
        /// two arguments: the device and the error.
        /// </summary>
        public const string sREPORT_ENTRY_CHECK_DEVICE_FINISHED_ERROR = sREPORT_ENTRY_CHECK_DEVICE_FINISHED + sREPORT_POST_FIX_ERROR;

        public const string sREPORT_ENTRY_CHECK_DEVICE_FINISHED_ERROR_DMGMT = sREPORT_ENTRY_CHECK_DEVICE_FINISHED + sREPORT_POST_FIX_ERROR_DMGMT;

        public const string sREPORT_ENTRY_CHECK_DEVICE_FINISHED_SUCCESS = sREPORT_ENTRY_CHECK_DEVICE_FINISHED + sREPORT_POST_FIX_SUCCESS;

        public const string sREPORT_ENTRY_CHECKING_UPDATES_CONNECTED = "Checking updates - connect to fileserver";

        public const string sREPORT_ENTRY_CHECKING_UPDATES_CANCELED = "Checking updates - canceled by user";

        public const string sREPORT_ENTRY_CHECKING_UPDATES_DOWNLOAD_FILE = "Checking updates - download file: \"{0}\"";

        public const string sREPORT_ENTRY_CHECKING_UPDATES_DOWNLOAD_FILE_ERROR = "Checking updates - download file error: \"{0}\"";

        public const string sREPORT_ENTRY_CHECKING_UPDATES_DOWNLOAD_FILES = "Checking updates - download files";

        public const string sREPORT_ENTRY_CHECKING_UPDATES_DOWNLOAD_FILE_COMPLETED = "Checking updates - download of file completed";
        
        public const string sREPORT_ENTRY_CHECKING_UPDATES_DOWNLOAD_FILES_COMPLETED = "Checking updates - download of files completed";

        public const string sREPORT_ENTRY_CHECKING_UPDATES_ERROR = "Checking updates - error occured: \"{0}\"";

        public const string sREPORT_ENTRY_CHECKING_UPDATES_PROCESS_FILE = "Checking updates - process file: \"{0}\"";

        public const string sREPORT_ENTRY_CHECKING_UPDATES_PROCESS_FILES = "Checking updates - process files";

        public const string sREPORT_ENTRY_CHECKING_UPDATES_PROCESS_FILE_COMPLETED = "Checking updates - processing of file completed";

        public const string sREPORT_ENTRY_CHECKING_UPDATES_PROCESS_FILES_COMPLETED = "Checking updates - processing of files completed";

        /// <summary>
        /// sREPORT_ENTRY_CLOUD_UPDATE_CANCELED
        /// </summary>
        public const string sREPORT_ENTRY_CLOUD_UPDATE_CANCELED = "Cloud update - canceled by user";

        /// <summary>
        /// sREPORT_ENTRY_DELETE_UPDATE_FILE_DATA
        /// </summary>
        public const string sREPORT_ENTRY_DELETE_UPDATE_FILE_DATA = "Update file data and temp files deleted";

        /// <summary>
        /// sREPORT_ENTRY_DOWNLOAD_TIMER_CANCELED
        /// </summary>
        public const string sREPORT_ENTRY_DOWNLOAD_TIMER_CANCELED = "Download timer canceled";

        /// <summary>
        /// sREPORT_ENTRY_DOWNLOAD_TIMER_CREATED
        /// </summary>
        public const string sREPORT_ENTRY_DOWNLOAD_TIMER_CREATED = "Download timer created";

        /// <summary>
        /// sREPORT_ENTRY_DOWNLOAD_TIMER_ELAPSED
        /// </summary>
        public const string sREPORT_ENTRY_DOWNLOAD_TIMER_ELAPSED = "Download timer elapsed - time \"{0}\"";

        /// <summary>
        /// sREPORT_ENTRY_DOWNLOAD_TIMER_RAISED
        /// </summary>
        public const string sREPORT_ENTRY_DOWNLOAD_TIMER_RAISED = "Download timer raised - time \"{0}\"";
        
        /// <summary>
        /// sREPORT_ENTRY_DOWNLOAD_TIMER_RAISED_IMMEDIATELY
        /// </summary>
        public const string sREPORT_ENTRY_DOWNLOAD_TIMER_RAISED_IMMEDIATELY = "Download timer raised immediately - time \"{0}\"";
        
        /// <summary>
        /// sREPORT_ENTRY_DOWNLOAD_TIMER_STARTED
        /// </summary>
        public const string sREPORT_ENTRY_DOWNLOAD_TIMER_STARTED = @"Download timer started - intervall ""{0:dd\.hh\:mm\:ss}"" - time ""{1}""";

        /// <summary>
        /// sREPORT_ENTRY_DOWNLOAD_STARTED
        /// </summary>
        public const string sREPORT_ENTRY_DOWNLOAD_STARTED = "Download start - device {0} - properties: update type \"{1}\"; priority \"{2}\"";

        /// <summary>
        /// sREPORT_ENTRY_DOWNLOAD_CANCELED
        /// </summary>
        public const string sREPORT_ENTRY_DOWNLOAD_CANCELED = "Download - canceled by user";

        /// <summary>
        /// The loadstate name 'loaded' is fixed in the text and not passed as an argument.
        /// </summary>
        public const string sREPORT_ENTRY_DOWNLOAD_LOADSTATE_CHANGED = "Download loadstate changed to 'loaded'- device {0}";

        /// <summary>
        /// Private, because it only serves as the prefix for the public finish texts below, which
        /// add one of the postfixes.
        /// </summary>
        private const string sREPORT_ENTRY_DOWNLOAD_FINISHED = "Download finish - device {0}";

        /// <summary>
        /// sREPORT_ENTRY_DOWNLOAD_FINISHED_ERROR
        /// </summary>
        public const string sREPORT_ENTRY_DOWNLOAD_FINISHED_ERROR = sREPORT_ENTRY_DOWNLOAD_FINISHED + sREPORT_POST_FIX_ERROR;

        /// <summary>
        /// sREPORT_ENTRY_DOWNLOAD_FINISHED_ERROR_DMGMT
        /// </summary>
        public const string sREPORT_ENTRY_DOWNLOAD_FINISHED_ERROR_DMGMT = sREPORT_ENTRY_DOWNLOAD_FINISHED + sREPORT_POST_FIX_ERROR_DMGMT;

        /// <summary>
        /// sREPORT_ENTRY_DOWNLOAD_FINISHED_ERROR_INVALID_LOADSTATE
        /// </summary>
        public const string sREPORT_ENTRY_DOWNLOAD_FINISHED_ERROR_INVALID_LOADSTATE = sREPORT_ENTRY_DOWNLOAD_FINISHED + sREPORT_POST_FIX_ERROR_INVALID_LOADSTATE;

        /// <summary>
        /// sREPORT_ENTRY_DOWNLOAD_FINISHED_ERROR_UNKNOWN_LOADSTATE
        /// </summary>
        public const string sREPORT_ENTRY_DOWNLOAD_FINISHED_ERROR_UNKNOWN_LOADSTATE = sREPORT_ENTRY_DOWNLOAD_FINISHED + sREPORT_POST_FIX_ERROR_UNKNOWN_LOADSTATE;

        /// <summary>
        /// sREPORT_ENTRY_DOWNLOAD_FINISHED_SUCCESS
        /// </summary>
        public const string sREPORT_ENTRY_DOWNLOAD_FINISHED_SUCCESS = sREPORT_ENTRY_DOWNLOAD_FINISHED + sREPORT_POST_FIX_SUCCESS;

        /// <summary>
        /// Takes five arguments, {0} to {4}, in the order device, interface object index, file
        /// usage, commissioning flag, downdate flag.
        /// </summary>
        public const string sREPORT_ENTRY_DOWNLOAD_UPDATE_FILE = "Download update file - device {0} - Update interface object (idx): {1}; Update file usage: {2}; Ets commissioning: {3}; Is downdate: {4}";

        /// <summary>
        /// {0} is the retry number and {1} the exception.
        /// </summary>
        public const string sREPORT_ENTRY_DOWNLOAD_ERROR_WM_RETRY = "Download - WriteMemory failed. Retry: {0}, Exception: {1}";

        /// <summary>
        /// Only the exception is formatted into this text; the rethrow itself happens in the
        /// caller.
        /// </summary>
        public const string sREPORT_ENTRY_DOWNLOAD_ERROR_WM_RETRY_FAILED = "Download - All MemoryWrite retrys failed. Rethrow Exception '{0}'";

        /// <summary>
        /// MaxApduLength for device
        /// </summary>
        public const string sREPORT_ENTRY_DOWNLOAD_MAX_APDU = "MaxApduLength for {0}: {1}";

        /// <summary>
        /// MaxUsedApduLength for device
        /// </summary>
        public const string sREPORT_ENTRY_DOWNLOAD_MAX_USED_APDU = "MaxUsedApduLength for {0}: {1}";

        public const string sREPORT_ENTRY_UPDATE_STARTED = "Update start - device {0}";

        public const string sREPORT_ENTRY_UPDATE_CANCELED = "Update - canceled by user";

        /// <summary>
        /// Private prefix; only the joined error and success variants are public.
        /// </summary>
        private const string sREPORT_ENTRY_UPDATE_FINISHED = "Update finish - device {0}";

        /// <summary>
        /// Concatenation gives "Update finish - device {0} - error - {1}".
        /// </summary>
        public const string sREPORT_ENTRY_UPDATE_FINISHED_ERROR = sREPORT_ENTRY_UPDATE_FINISHED + sREPORT_POST_FIX_ERROR;

        public const string sREPORT_ENTRY_UPDATE_FINISHED_ERROR_DMGMT = sREPORT_ENTRY_UPDATE_FINISHED + sREPORT_POST_FIX_ERROR_DMGMT;

        /// <summary>
        /// Concatenation gives "Update finish - device {0} - success", which takes one argument.
        /// </summary>
        public const string sREPORT_ENTRY_UPDATE_FINISHED_SUCCESS = sREPORT_ENTRY_UPDATE_FINISHED + sREPORT_POST_FIX_SUCCESS;

        public const string sREPORT_ENTRY_FACTORY_RESET_CANCELED = "Reset to factory settings - canceled by user";
        
        /// <summary>
        /// In all the texts of this group, the database value comes first ({0}) and the device
        /// value second ({1}).
        /// </summary>
        public const string sREPORT_ENTRY_INVALID_APPLICATION_MANUFACTURER = "Invalid application manufacturer: Database [{0}], Device [{1}]";
        public const string sREPORT_ENTRY_INVALID_APPLICATION_NUMBER = "Invalid application number: Database [{0}], Device [{1}]";
        public const string sREPORT_ENTRY_INVALID_APPLICATION_VERSION = "Invalid application version: Database [{0}], Device [{1}]";
        public const string sREPORT_ENTRY_INVALID_HARDWARE_TYPE = "Invalid hardware type: Database [{0}], Device [{1}]";
        public const string sREPORT_ENTRY_INVALID_MANUFACTURER_ID = "Invalid manufacturer id: Database [{0}], Device [{1}]";
        public const string sREPORT_ENTRY_INVALID_MASK_VERSION_ID = "Invalid mask version id: Database [{0}], Device [{1}]";

        public const string sREPORT_ENTRY_RESTART_DEVICE_STARTED = "Restart device start - device {0}";

        public const string sREPORT_ENTRY_RESTART_DEVICE_CANCELED = "Restart device - canceled by user";

        public const string sREPORT_ENTRY_RESTART_DEVICE_FINISHED = "Restart device finish - device {0}";

        /// <summary>
        /// Concatenation gives "Restart device finish - device {0} - error - {1}".
        /// </summary>
        public const string sREPORT_ENTRY_RESTART_DEVICE_FINISHED_ERROR = sREPORT_ENTRY_RESTART_DEVICE_FINISHED + sREPORT_POST_FIX_ERROR;

        public const string sREPORT_ENTRY_RESTART_DEVICE_FINISHED_ERROR_DMGMT = sREPORT_ENTRY_RESTART_DEVICE_FINISHED + sREPORT_POST_FIX_ERROR_DMGMT;

        public const string sREPORT_ENTRY_RESTART_DEVICE_FINISHED_SUCCESS = sREPORT_ENTRY_RESTART_DEVICE_FINISHED + sREPORT_POST_FIX_SUCCESS;

        public const string sREPORT_ENTRY_UNLOAD_DEVICES_CANCELED = "Unload of devices - canceled by user";

        public const string sREPORT_ENTRY_XML_FILE_IMPORT_ERROR = "Import of xml file failed. Exception: {0}";

        public const string sREPORT_ENTRY_UPDATE_CONTAINER_IMPORT_ERROR = "Update container not imported. Filename: '{0}'";

        public const string sREPORT_ENTRY_UPDATE_CONTAINER_GENERATE_ERROR = "Update container not generated. Filename: '{0}'";

        public const string sREPORT_ENTRY_UPDATE_CONTAINER_FILE_PERSIST_ERROR = "Update container not persisted. Data: '{0}'";

        public const string sREPORT_ENTRY_UPDATE_CONTAINER_FILE_PERSISTED = "Update container persisted. Data: '{0}'";

        public const string sREPORT_ENTRY_DATA_ENTRY_ALREADY_EXISTS = "Data entry already exists. Shortname: '{0}'";

        /// <summary>
        /// {0} is the number of objects found and {1} the maximum allowed.
        /// </summary>
        public const string sREPORT_ENTRY_DETERMINE_DOWNLOAD_INTERFACE_OBJECTS_ERROR = "Error: Unknown device model! Device has {0} 'Download interface object(s)'. Expected max number: {1}";
        
        public const string sREPORT_ENTRY_LOADING_DEVICES_CANCELED = "Loading devices from ETS project - canceled by user";

        public const string sREPORT_ENTRY_CLOUD_UPDATE_URL_NOT_VALID = "Cloud update url is not valid! [Url='{0}']";

        #endregion Report-Konstanten

        public const string sDEBUG_MESSAGE_SEPARATOR = "-------------------------------------------------";

        /// <summary>
        /// Three-byte update-control payload. It differs from the factory payload only in its last
        /// byte (0x01 here, 0x02 there). The array is readonly only as a reference, so its contents
        /// can still be changed in place.
        /// </summary>
        public static readonly byte[] baUPDATECONTROL_DATA_UPDATE = new byte[3] { 0x00, 0x00, 0x01 };

        /// <summary>
        /// Counterpart of the update payload; only the last byte differs.
        /// </summary>
        public static readonly byte[] baUPDATECONTROL_DATA_FACTORY = new byte[3] { 0x00, 0x00, 0x02 };

        #region DevMgmt-Konstanten

        // Die nachfolgenden Konstanten entsprechen den Stringkonstanten, die das GrossDevMgmnt-Projekt (Module DratalixConsole, der
        // die im .conScript niedergelegten Anweisungen erzeugt) erzeugt. Sie werden benutzt um die Geraete ein restart zu ermoeglichen.
        public const string sDEV_MGMNT_CONNECT    = "Verbinde";
        /// <summary>
        /// Not a const, because Environment.NewLine is only known at run time. Because of the
        /// trailing line break, this text only matches output that ends the line right after the
        /// words.
        /// </summary>
        public static string sDEV_MGMNT_DISCONNECT = "Beende Kommunikation" + Environment.NewLine;
        /// <summary>
        /// Verbatim German text matched against the device-management output, so the wording and
        /// umlauts must stay exactly as they are.
        /// </summary>
        public const string sDEV_MGMNT_START_COMMUNICATION = @"Starte Kommunikation";
        /// <summary>
        /// Matched verbatim against the output, including the "ü".
        /// </summary>
        public const string sDEV_MGMNT_RESTART     = @"Restart durchgeführt";

        public const string sFORMAT_DEV_MGMNT_CONNECT_TO = @"Verbinde mit {0}"; // Dieser Formatstring wird mit der KO-Nummer
        // gefüllt um auf die erwartete ausgabe zu testen.


        public const string sDEVICE_IS_VALID = @"Passendes Gerät";

        #endregion DevMgmt-Konstanten




        /// <summary>
        /// {0} is the location and {1} the exception text.
        /// </summary>
        public const string sFORMAT_EXCEPTION_IN = @"Exception ist in {0} aufgetreten: {1}";

    }
}
