/*
 * Shared constants for a client/server link: command-line switch names, a fixed IP connection
 * mode, UDP and TCP ports, receive timing and buffer sizes, and the text tokens exchanged as
 * protocol messages and commands.
 */
namespace Dratalix.CS.DevHelperShared
{
	public static class LVConstants
	{
		public const string sCLP_DEBUG = "dbg";
		public const string sCLP_LOG_CONSOLE = "logconsole";
		public const string sCLP_LOG_FILE = "logfile";
		public const string sCLP_LOG_Filename = "logfilename";

		/// <summary>
		/// Being const, the connection mode is fixed at compile time to LocalHost.
		/// </summary>
		public const EnumIPConnectionMode IPConnectionMode = EnumIPConnectionMode.LocalHost;

		/// <summary>
		/// The four ports are consecutive, 45450 to 45453; both ends must use the same values to
		/// reach each other.
		/// </summary>
		public const int nUDP_PORT = 45450;
		public const int nUDP_REMOTEPORT = 45451;
		public const int nTCP_PORT = 45452;
		public const int nTCP_REMOTEPORT = 45453;

		public const int nReceiveServerWaitTime = 10000;
		public const int nReceiveUDPWaitTimeProgrStep = 5;
		public const int nReceiveTCPBufferSize = 100000;
		public const int nReceiveTCPWaitTime = 100;
		/// <summary>
		/// 100 iterations of 100 give 10000, the same figure as nReceiveServerWaitTime.
		/// </summary>
		public const int nReceiveTCPWaitIterations = 100;
		public const int nReceiveTCPDelay = 150;

		public const string sNO_OPERATION = "NO_OPERATION";
		public const string sBROADCAST_QUESTION = "BROADCAST_QUESTION";
		public const string sBROADCAST_ANSWER = "BROADCAST_ANSWER";
		public const string sAUTORIZE_SELECTED = "AUTORIZE_SELECTED";
		public const string sAUTORIZE_REJECTED = "AUTORIZE_REJECTED";
		/// <summary>
		/// The text sent is AUTORIZE_ACCEPTED, without SERVER, so the constant name and the wire
		/// value differ.
		/// </summary>
		public const string sAUTORIZE_SERVER_ACCEPTED = "AUTORIZE_ACCEPTED";
		public const string sCLOSE_CONNECTION = "CLOSE_CONNECTION";

		public const string sCMD_CONNECTION_ESTABLISHED = "CONNECTION_ESTABLISHED";
		public const string sCMD_LOG_MESSAGE = "LOG_MESSAGE";
		public const string sCMD_ACKNOWLEDGE_MESSAGE = "ACK_MESSAGE";
		public const string sCMD_COUNTDEVICES_MESSAGE = "COUNTDEVICES_MESSAGE";
		public const string sCMD_REPORTDEVICES_MESSAGE = "REPORTDEVICES_MESSAGE";
		public const string sCMD_ADVERTISE_BUTTON_COMMAND = "ADVERTISE_BUTTON_COMMAND";
		public const string sCMD_ADVERTISE_COMBOBOX_COMMAND = "ADVERTISE_COMBOBOX_COMMAND";
		public const string sCMD_EXECUTE_BUTTON_CLICK_COMMAND = "EXECUTE_BUTTON_CLICK_COMMAND";
		public const string sCMD_EXECUTE_BUTTON_TEXTCHANGED_COMMAND = "EXECUTE_BUTTON_TEXTCHANGED_COMMAND";
		/// <summary>
		/// Peers compare the string value, which reads SELINDEXCHANGED, not the constant's name.
		/// </summary>
		public const string sCMD_EXECUTE_COMBOBOX_SELINDEXCHAMGED_COMMAND = "EXECUTE_COMBOBOX_SELINDEXCHANGED_COMMAND";
		public const string sCMD_EXECUTE_COMBOBOX_ITEMSCHANGED_COMMAND = "EXECUTE_COMBOBOX_ITEMSCHANGED_COMMAND";

		/// <summary>
		/// Carriage return plus line feed, fixed here rather than taken from Environment.NewLine.
		/// </summary>
		public const string sNEW_LINE = "\r\n";
		/// <summary>
		/// Composite format string: {0} receives the enum name and {1} the value that was rejected.
		/// </summary>
		public const string sINVALID_ENUM = "Invalid value for enum '{0}': {1}";
	}
}
