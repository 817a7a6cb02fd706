/*
 * Turns the helper channel's messages into bytes and back, and maps each Cmd*EventArgs type to a
 * command with positional string parameters. A sender builds a MessageIP from event args or from a
 * command and parameters, then calls ToByteArray. A receiver builds one from the received bytes,
 * checks Command and calls the matching ToCmd*EventArgs. Each ToCmd*EventArgs reads its fields
 * from the positions its constructor writes them to, so both sides must change together.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Dratalix.CS.DevHelperShared
{
    /// <summary>
    /// One message of the UDP/TCP channel: a command word (LVConstants) and its string parameters.
    /// Wire format (little endian): the command, an Int32 parameter count, then each parameter; every string is
    /// an Int32 byte count (-1 for null) followed by its UTF-8 bytes.
    /// The Cmd*EventArgs are carried as parameters: control commands start with ControlType, Name and
    /// FunctionCounter; a list is its item count (-1 for null) followed by the items; numbers are invariant text.
    /// </summary>
    public class MessageIP
    {
        #region Fields
        /// <summary>
        /// This field is set only in a constructor; the byte constructor may assign it twice, first
        /// the NO_OPERATION default and then the parsed value.
        /// </summary>
        private readonly string m_sCommand;
        /// <summary>
        /// This array is never null after construction, though single elements may be null;
        /// Parameters hands out this array itself, not a copy.
        /// </summary>
        private readonly string[] m_asParameters;
        #endregion Fields

        #region Constructors
        public MessageIP(string _sCommand, string[] _asParameters)
        {
            m_sCommand = _sCommand;
            // A null array becomes an empty one, so ToByteArray writes a count of 0 and IsCommand
            // can check Length.
            m_asParameters = _asParameters ?? new string[0];
        }

        /// <summary>
        /// Reads what ToByteArray wrote. Bytes in any other form give the command NO_OPERATION without parameters.
        /// </summary>
        public MessageIP(byte[] _baReceived)
        {
            // Setting the defaults first means every early return below leaves a NO_OPERATION
            // message with no parameters.
            m_sCommand = LVConstants.sNO_OPERATION;
            m_asParameters = new string[0];
            try
            {
                using (MemoryStream u_stream = new MemoryStream(_baReceived))
                using (BinaryReader u_reader = new BinaryReader(u_stream))
                {
                    string sCommand = ReadString(u_reader);
                    int nCount = u_reader.ReadInt32();
                    // Each parameter needs at least its 4-byte length prefix, so the count cannot
                    // exceed the remaining bytes divided by 4. With 10 bytes left at most 2
                    // parameters fit, which caps the array allocated next.
                    if (sCommand == null || nCount < 0 || nCount > (u_stream.Length - u_stream.Position) / 4)
                        return;
                    string[] asParameters = new string[nCount];
                    for (int i = 0; i < nCount; i++)
                        asParameters[i] = ReadString(u_reader);
                    // Any trailing bytes after the last parameter reject the whole message,
                    // keeping the defaults.
                    if (u_stream.Position != u_stream.Length)
                        return;
                    // The fields are set only after the full parse succeeds, so a partly read
                    // message never shows through.
                    m_sCommand = sCommand;
                    m_asParameters = asParameters;
                }
            }
            catch (IOException)
            {
                // not a message of this channel
            }
        }

        public MessageIP(CmdConnectionEstablishedEventArgs _e)
            : this(LVConstants.sCMD_CONNECTION_ESTABLISHED, new string[] { _e.Info })
        {
        }

        /// <summary>
        /// Only the list is sent, so parameter 0 is the count: messages [a, b] give [2, a, b], and
        /// null gives [-1].
        /// </summary>
        public MessageIP(CmdLogMessageEventArgs _e)
            : this(LVConstants.sCMD_LOG_MESSAGE, WithList(new string[0], _e.Messages))
        {
        }

        /// <summary>
        /// Five fixed parameters are written; OK goes as True or False, which ParseBool reads back.
        /// </summary>
        public MessageIP(CmdAcknowledgeFunctionEventArgs _e)
            : this(LVConstants.sCMD_ACKNOWLEDGE_MESSAGE, new string[] {
                _e.ControlType, _e.Name, ToText(_e.FunctionCounter), ToText(_e.AckFunctionCounter), _e.OK.ToString() })
        {
        }

        /// <summary>
        /// No parameters are sent, and ToCmdCountDevicesEventArgs accordingly needs none.
        /// </summary>
        public MessageIP(CmdCountDevicesEventArgs _e)
            : this(LVConstants.sCMD_COUNTDEVICES_MESSAGE, new string[0])
        {
        }

        public MessageIP(CmdReportDevicesEventArgs _e)
            : this(LVConstants.sCMD_REPORTDEVICES_MESSAGE, new string[] { ToText(_e.Count) })
        {
        }

        public MessageIP(CmdAdvertiseButtonEventArgs _e)
            : this(LVConstants.sCMD_ADVERTISE_BUTTON_COMMAND, new string[] {
                _e.ControlType, _e.Name, ToText(_e.FunctionCounter), _e.Text })
        {
        }

        /// <summary>
        /// Four head parameters come first, then the list from index 4: SelectedIndex 0 and items
        /// [x] give [type, name, counter, 0, 1, x].
        /// </summary>
        public MessageIP(CmdAdvertiseComboBoxEventArgs _e)
            : this(LVConstants.sCMD_ADVERTISE_COMBOBOX_COMMAND, WithList(new string[] {
                _e.ControlType, _e.Name, ToText(_e.FunctionCounter), ToText(_e.SelectedIndex) }, _e.Items))
        {
        }

        /// <summary>
        /// The AdditionalInfo list starts at index 3, after ControlType, Name and FunctionCounter.
        /// </summary>
        public MessageIP(CmdExecuteButtonClickEventArgs _e)
            : this(LVConstants.sCMD_EXECUTE_BUTTON_CLICK_COMMAND, WithList(new string[] {
                _e.ControlType, _e.Name, ToText(_e.FunctionCounter) }, _e.AdditionalInfo))
        {
        }

        public MessageIP(CmdExecuteButtonTextChangedEventArgs _e)
            : this(LVConstants.sCMD_EXECUTE_BUTTON_TEXTCHANGED_COMMAND, new string[] {
                _e.ControlType, _e.Name, ToText(_e.FunctionCounter), _e.Text })
        {
        }

        public MessageIP(CmdExecuteComboBoxSelIndexChangedEventArgs _e)
            : this(LVConstants.sCMD_EXECUTE_COMBOBOX_SELINDEXCHAMGED_COMMAND, new string[] {
                _e.ControlType, _e.Name, ToText(_e.FunctionCounter), ToText(_e.SelectedIndex) })
        {
        }

        /// <summary>
        /// This uses the same layout as the button click, with Items as the list at index 3.
        /// </summary>
        public MessageIP(CmdExecuteComboBoxItemsChangedEventArgs _e)
            : this(LVConstants.sCMD_EXECUTE_COMBOBOX_ITEMSCHANGED_COMMAND, WithList(new string[] {
                _e.ControlType, _e.Name, ToText(_e.FunctionCounter) }, _e.Items))
        {
        }
        #endregion Constructors

        #region Properties
        public string Command => m_sCommand;
        public string[] Parameters => m_asParameters;
        #endregion Properties

        #region Public Methods
        /// <summary>
        /// Writes the command, the parameter count and each parameter in that order. Command X with
        /// one null parameter gives 13 bytes: length 1 and X, then count 1, then -1, each number as
        /// 4 little-endian bytes.
        /// </summary>
        public byte[] ToByteArray()
        {
            using (MemoryStream u_stream = new MemoryStream())
            using (BinaryWriter u_writer = new BinaryWriter(u_stream))
            {
                WriteString(u_writer, m_sCommand);
                u_writer.Write(m_asParameters.Length);
                foreach (string sParameter in m_asParameters)
                    WriteString(u_writer, sParameter);
                // Flush pushes the writer's bytes into the stream before ToArray copies them.
                u_writer.Flush();
                return u_stream.ToArray();
            }
        }

        /// <summary>
        /// The command and the parameters, one a line.
        /// </summary>
        public override string ToString()
        {
            // string.Join writes null parameters as empty lines; with no parameters, the text ends
            // in the separator after the command.
            return m_sCommand + LVConstants.sNEW_LINE + string.Join(LVConstants.sNEW_LINE, m_asParameters);
        }

        // Each ToCmd*EventArgs returns null and sets _sError when the message is not that command or its
        // parameters do not fit.

        public CmdConnectionEstablishedEventArgs ToCmdConnectionEstablishedEventArgs(ref string _sError)
        {
            if (!IsCommand(LVConstants.sCMD_CONNECTION_ESTABLISHED, 1, ref _sError))
                return null;
            return new CmdConnectionEstablishedEventArgs(m_asParameters[0]);
        }

        public CmdLogMessageEventArgs ToCmdLogMessageEventArgs(ref string _sError)
        {
            // The length check in ParseList makes the list fill every parameter after index 0, so
            // nothing may follow it.
            if (!IsCommand(LVConstants.sCMD_LOG_MESSAGE, 1, ref _sError)
                || !ParseList(0, out List<string> messages, ref _sError))
                return null;
            return new CmdLogMessageEventArgs(messages);
        }

        public CmdAcknowledgeFunctionEventArgs ToCmdAcknowledgeFunctionEventArgs(ref string _sError)
        {
            // Parameters 0 and 1 pass through unparsed. The parse steps run left to right, and the
            // first failure sets _sError and skips the rest.
            if (!IsCommand(LVConstants.sCMD_ACKNOWLEDGE_MESSAGE, 5, ref _sError)
                || !ParseUInt(2, out uint nFunctionCounter, ref _sError)
                || !ParseUInt(3, out uint nAckFunctionCounter, ref _sError)
                || !ParseBool(4, out bool fOK, ref _sError))
                return null;
            return new CmdAcknowledgeFunctionEventArgs(m_asParameters[0], m_asParameters[1], nFunctionCounter, nAckFunctionCounter, fOK);
        }

        public CmdCountDevicesEventArgs ToCmdCountDevicesEventArgs(ref string _sError)
        {
            if (!IsCommand(LVConstants.sCMD_COUNTDEVICES_MESSAGE, 0, ref _sError))
                return null;
            return new CmdCountDevicesEventArgs();
        }

        public CmdReportDevicesEventArgs ToCmdReportDevicesEventArgs(ref string _sError)
        {
            // The count must be digits only, so "-1" or " 3" fail here.
            if (!IsCommand(LVConstants.sCMD_REPORTDEVICES_MESSAGE, 1, ref _sError)
                || !ParseUInt(0, out uint nCount, ref _sError))
                return null;
            return new CmdReportDevicesEventArgs(nCount);
        }

        public CmdAdvertiseButtonEventArgs ToCmdAdvertiseButtonEventArgs(ref string _sError)
        {
            // Parameters after index 3 are ignored, because IsCommand checks only a minimum count.
            if (!IsCommand(LVConstants.sCMD_ADVERTISE_BUTTON_COMMAND, 4, ref _sError)
                || !ParseUInt(2, out uint nFunctionCounter, ref _sError))
                return null;
            return new CmdAdvertiseButtonEventArgs(m_asParameters[0], m_asParameters[1], nFunctionCounter, m_asParameters[3]);
        }

        public CmdAdvertiseComboBoxEventArgs ToCmdAdvertiseComboBoxEventArgs(ref string _sError)
        {
            // SelectedIndex may be negative, since ParseInt allows a leading sign; the items list
            // begins at index 4.
            if (!IsCommand(LVConstants.sCMD_ADVERTISE_COMBOBOX_COMMAND, 5, ref _sError)
                || !ParseUInt(2, out uint nFunctionCounter, ref _sError)
                || !ParseInt(3, out int nSelectedIndex, ref _sError)
                || !ParseList(4, out List<string> items, ref _sError))
                return null;
            return new CmdAdvertiseComboBoxEventArgs(m_asParameters[0], m_asParameters[1], nFunctionCounter, nSelectedIndex, items);
        }

        public CmdExecuteButtonClickEventArgs ToCmdExecuteButtonClickEventArgs(ref string _sError)
        {
            // The list count sits at index 3, so four parameters are the minimum, reached when the
            // count is 0 or -1.
            if (!IsCommand(LVConstants.sCMD_EXECUTE_BUTTON_CLICK_COMMAND, 4, ref _sError)
                || !ParseUInt(2, out uint nFunctionCounter, ref _sError)
                || !ParseList(3, out List<string> additionalInfo, ref _sError))
                return null;
            return new CmdExecuteButtonClickEventArgs(m_asParameters[0], m_asParameters[1], nFunctionCounter, additionalInfo);
        }

        public CmdExecuteButtonTextChangedEventArgs ToCmdExecuteButtonTextChangedEventArgs(ref string _sError)
        {
            if (!IsCommand(LVConstants.sCMD_EXECUTE_BUTTON_TEXTCHANGED_COMMAND, 4, ref _sError)
                || !ParseUInt(2, out uint nFunctionCounter, ref _sError))
                return null;
            return new CmdExecuteButtonTextChangedEventArgs(m_asParameters[0], m_asParameters[1], nFunctionCounter, m_asParameters[3]);
        }

        public CmdExecuteComboBoxSelIndexChangedEventArgs ToCmdExecuteComboBoxSelIndexChangedEventArgs(ref string _sError)
        {
            if (!IsCommand(LVConstants.sCMD_EXECUTE_COMBOBOX_SELINDEXCHAMGED_COMMAND, 4, ref _sError)
                || !ParseUInt(2, out uint nFunctionCounter, ref _sError)
                || !ParseInt(3, out int nSelectedIndex, ref _sError))
                return null;
            return new CmdExecuteComboBoxSelIndexChangedEventArgs(m_asParameters[0], m_asParameters[1], nFunctionCounter, nSelectedIndex);
        }

        public CmdExecuteComboBoxItemsChangedEventArgs ToCmdExecuteComboBoxItemsChangedEventArgs(ref string _sError)
        {
            // Items are parsed as in the advertise command but from index 3; a count of -1 yields
            // a null list.
            if (!IsCommand(LVConstants.sCMD_EXECUTE_COMBOBOX_ITEMSCHANGED_COMMAND, 4, ref _sError)
                || !ParseUInt(2, out uint nFunctionCounter, ref _sError)
                || !ParseList(3, out List<string> items, ref _sError))
                return null;
            return new CmdExecuteComboBoxItemsChangedEventArgs(m_asParameters[0], m_asParameters[1], nFunctionCounter, items);
        }
        #endregion Public Methods

        #region Private Methods
        private static void WriteString(BinaryWriter _writer, string _sText)
        {
            // Null is written as length -1 with no bytes, so it stays distinct from an empty
            // string, which is written as length 0.
            if (_sText == null)
            {
                _writer.Write(-1);
                return;
            }
            // The prefix counts UTF-8 bytes, not characters: "ü" is written as length 2 followed
            // by two bytes.
            byte[] baText = Encoding.UTF8.GetBytes(_sText);
            _writer.Write(baText.Length);
            _writer.Write(baText);
        }

        private static string ReadString(BinaryReader _reader)
        {
            int nLength = _reader.ReadInt32();
            if (nLength == -1)
                return null;
            // Other negative lengths, or more bytes than remain, throw InvalidDataException;
            // without this check, ReadBytes would return a shorter array at the stream end.
            if (nLength < 0 || nLength > _reader.BaseStream.Length - _reader.BaseStream.Position)
                throw new InvalidDataException("Ungültige Länge");
            return Encoding.UTF8.GetString(_reader.ReadBytes(nLength));
        }

        private static string ToText(uint _nValue)
        {
            // Invariant culture keeps the digits free of culture-specific formatting, which
            // matches the invariant parse on the receiving side.
            return _nValue.ToString(CultureInfo.InvariantCulture);
        }

        private static string ToText(int _nValue)
        {
            return _nValue.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The head parameters, then the item count of the list (-1 for null) and its items.
        /// </summary>
        private static string[] WithList(string[] _asHead, List<string> _list)
        {
            List<string> u_parameters = new List<string>(_asHead);
            // A count of -1 marks a null list, while an empty list writes count 0 and no items.
            u_parameters.Add(ToText(_list == null ? -1 : _list.Count));
            if (_list != null)
                u_parameters.AddRange(_list);
            return u_parameters.ToArray();
        }

        private bool IsCommand(string _sCommand, int _nMinParameters, ref string _sError)
        {
            // This is an ordinal string comparison; on a mismatch, _sError names the expected
            // command.
            if (m_sCommand != _sCommand)
            {
                _sError = "Nachricht ist nicht " + _sCommand;
                return false;
            }
            // Only a minimum is checked here; the list commands get an exact length from
            // ParseList.
            if (m_asParameters.Length < _nMinParameters)
            {
                _sError = "Zu wenige Parameter für " + _sCommand;
                return false;
            }
            return true;
        }

        private bool ParseUInt(int _nIndex, out uint _nValue, ref string _sError)
        {
            // NumberStyles.None accepts digits only: "12" passes, while "+12", " 12", a null
            // parameter and values above uint.MaxValue fail.
            if (uint.TryParse(m_asParameters[_nIndex], NumberStyles.None, CultureInfo.InvariantCulture, out _nValue))
                return true;
            _sError = "Parameter " + _nIndex + " ist keine Zahl ohne Vorzeichen";
            return false;
        }

        private bool ParseInt(int _nIndex, out int _nValue, ref string _sError)
        {
            // Only a leading sign is allowed beyond digits: "-1" passes, but "1 " does not.
            if (int.TryParse(m_asParameters[_nIndex], NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out _nValue))
                return true;
            _sError = "Parameter " + _nIndex + " ist keine Zahl";
            return false;
        }

        private bool ParseBool(int _nIndex, out bool _fValue, ref string _sError)
        {
            // bool.TryParse ignores case, so both "True" from OK.ToString() and "true" parse.
            if (bool.TryParse(m_asParameters[_nIndex], out _fValue))
                return true;
            _sError = "Parameter " + _nIndex + " ist kein Wahrheitswert";
            return false;
        }

        /// <summary>
        /// Reads the item count at _nIndex and the items after it, which must be the last parameters.
        /// </summary>
        private bool ParseList(int _nIndex, out List<string> _list, ref string _sError)
        {
            _list = null;
            // A count that is not an int fails here with ParseInt's message.
            if (!ParseInt(_nIndex, out int nCount, ref _sError))
                return false;
            // The length must match exactly: index 4 with count 2 needs 7 parameters, count -1 or
            // 0 needs 5, and a count below -1 always fails.
            if (nCount < -1 || m_asParameters.Length != _nIndex + 1 + Math.Max(nCount, 0))
            {
                _sError = "Die Länge der Liste in Parameter " + _nIndex + " passt nicht zur Zahl der Parameter";
                return false;
            }
            if (nCount >= 0)
                _list = new List<string>(m_asParameters).GetRange(_nIndex + 1, nCount);
            return true;
        }
        #endregion Private Methods
    }
}
