using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Media.Imaging;
using System.Xml.Schema;

namespace Dratalix.CS.ServiceApp
{
    /// <summary>
    /// Static helpers for byte arrays, strings, files, resources and assembly information.
    /// </summary>
    public static class CSHelper
    {
        #region Constants

        private const string sFORMAT_PACK_URI = "pack://application:,,,/{0};component/{1}";
        private const string sFORMAT_HEX_BYTE = "{0:X2}";
        private const string sSEPARATOR_HEX_BYTES = " ";
        private const int nBYTES_PER_LINE = 16;
        private const int nPERCENTAGE_MAX = 100;

        #endregion

        #region Byte arrays

        /// <summary>
        /// Compares two byte arrays by content; two null arrays are equal.
        /// </summary>
        public static bool ArraysEqual(byte[] _ba1, byte[] _ba2)
        {
            return ArraysEqual(_ba1, _ba2, true);
        }

        /// <summary>
        /// Compares two byte arrays by content.
        /// </summary>
        /// <param name="_ba1">First array.</param>
        /// <param name="_ba2">Second array.</param>
        /// <param name="_fNullsAreEqual"><c>true</c> if two null arrays count as equal; a null and a non-null array never do.</param>
        public static bool ArraysEqual(byte[] _ba1, byte[] _ba2, bool _fNullsAreEqual)
        {
            if (_ba1 == null || _ba2 == null)
            {
                return _fNullsAreEqual && _ba1 == null && _ba2 == null;
            }

            return _ba1.SequenceEqual(_ba2);
        }

        /// <summary>
        /// Hash code computed from the content of the array; 0 for null.
        /// </summary>
        public static int GetHashCode(byte[] _baData)
        {
            if (_baData == null)
            {
                return 0;
            }

            unchecked
            {
                int nHash = 17;
                foreach (byte b in _baData)
                {
                    nHash = nHash * 31 + b;
                }
                return nHash;
            }
        }

        /// <summary>
        /// Interprets up to 8 bytes as a big-endian number, e.g. 00 00 00 0A 0B 01 gives 0x0A0B01.
        /// </summary>
        public static ulong GetLongFromSmallerByteArray(byte[] _baData)
        {
            if (_baData == null)
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_baData"));
            }
            if (_baData.Length > sizeof(ulong))
            {
                throw new ArgumentException(string.Format("Argument is not valid. [Invalid '{0}.Length' must not be greater than '{1}']", "_baData", sizeof(ulong)));
            }

            ulong lResult = 0;
            foreach (byte b in _baData)
            {
                lResult = (lResult << 8) | b;
            }
            return lResult;
        }

        /// <summary>
        /// Reads a big-endian word at <paramref name="_nIndex"/>.
        /// </summary>
        public static ushort GetWordFromByteArray(byte[] _baData, int _nIndex)
        {
            return (ushort)((_baData[_nIndex] << 8) | _baData[_nIndex + 1]);
        }

        /// <summary>
        /// Returns a copy of the array in reversed byte order.
        /// </summary>
        public static byte[] Swap(byte[] _baData)
        {
            byte[] baResult = (byte[])_baData.Clone();
            Array.Reverse(baResult);
            return baResult;
        }

        public static byte[] CreateAndInitByteArrayWith0xFF(int _nLength)
        {
            byte[] baResult = new byte[_nLength];
            for (int i = 0; i < baResult.Length; i++)
            {
                baResult[i] = 0xFF;
            }
            return baResult;
        }

        public static byte[] CreateAndInitByteArrayWithZero(int _nLength)
        {
            return new byte[_nLength];
        }

        #endregion

        #region Conversions

        /// <summary>
        /// Hex digits without separator, e.g. "0000000A0B01"; empty for null.
        /// </summary>
        public static string ConvertByteArrayToHexString(byte[] _baData)
        {
            return ConvertByteArrayToString(_baData, int.MaxValue, sFORMAT_HEX_BYTE, string.Empty);
        }

        /// <summary>
        /// Hex bytes separated by spaces, 16 per line; empty for null.
        /// </summary>
        public static string ConvertByteArrayToString(byte[] _baData)
        {
            return ConvertByteArrayToString(_baData, nBYTES_PER_LINE, sFORMAT_HEX_BYTE, sSEPARATOR_HEX_BYTES);
        }

        /// <summary>
        /// Formats each byte with <paramref name="_sByteFormat"/>, separated by <paramref name="_sSeparator"/>;
        /// after every <paramref name="_nBytesPerLine"/> bytes a new line starts instead. Empty for null.
        /// </summary>
        public static string ConvertByteArrayToString(byte[] _baData, int _nBytesPerLine, string _sByteFormat, string _sSeparator)
        {
            StringBuilder sb = new StringBuilder();
            if (_baData != null)
            {
                for (int i = 0; i < _baData.Length; i++)
                {
                    if (i > 0)
                    {
                        sb.Append((_nBytesPerLine > 0 && (i % _nBytesPerLine) == 0) ? Environment.NewLine : _sSeparator);
                    }
                    sb.AppendFormat(_sByteFormat, _baData[i]);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Decodes ASCII bytes; empty for null.
        /// </summary>
        /// <param name="_baData">ASCII data.</param>
        /// <param name="_fStopAtNullCharacter"><c>true</c> to end the text at the first zero byte.</param>
        public static string ConvertByteArrayWithAsciiDataToString(byte[] _baData, bool _fStopAtNullCharacter)
        {
            if (_baData == null)
            {
                return string.Empty;
            }

            int nLength = _baData.Length;
            if (_fStopAtNullCharacter)
            {
                int nIndexNull = Array.IndexOf(_baData, (byte)0);
                if (nIndexNull >= 0)
                {
                    nLength = nIndexNull;
                }
            }
            return Encoding.ASCII.GetString(_baData, 0, nLength);
        }

        /// <summary>
        /// Converts a string of hex digits (two per byte), e.g. "0000000A0B01", into bytes.
        /// </summary>
        public static byte[] ConvertStringToByteArray(string _sHex)
        {
            byte[] baResult = new byte[_sHex.Length / 2];
            for (int i = 0; i < baResult.Length; i++)
            {
                baResult[i] = Convert.ToByte(_sHex.Substring(i * 2, 2), 16);
            }
            return baResult;
        }

        /// <summary>
        /// Replaces line breaks and tabs (any whitespace) by single spaces; null stays null.
        /// </summary>
        public static string ConvertWhitespaceToSpaces(string _sText)
        {
            if (_sText == null)
            {
                return null;
            }

            StringBuilder sb = new StringBuilder(_sText.Replace("\r\n", " "));
            for (int i = 0; i < sb.Length; i++)
            {
                if (char.IsWhiteSpace(sb[i]))
                {
                    sb[i] = ' ';
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Version bytes joined by dots, e.g. "1.2.0"; a build id of at least 4 bytes is appended
        /// as a further part (big-endian number).
        /// </summary>
        public static string MakeVersionStringFromArray(byte[] _baVersion, byte[] _baBuildId)
        {
            string sVersion = string.Join(".", _baVersion.Select(b => b.ToString()));
            if (_baBuildId != null && _baBuildId.Length >= sizeof(uint))
            {
                uint dwBuild = (uint)GetLongFromSmallerByteArray(_baBuildId.Take(sizeof(uint)).ToArray());
                sVersion += "." + dwBuild.ToString();
            }
            return sVersion;
        }

        #endregion

        #region Numbers and collections

        /// <summary>
        /// Percentage of processed elements, limited to 0..100; 0 when there are no elements.
        /// </summary>
        public static int CalculateProgressPercentage(int _nTotal, int _nProcessed)
        {
            if (_nTotal <= 0)
            {
                return 0;
            }

            long lPercentage = ((long)_nProcessed * nPERCENTAGE_MAX) / _nTotal;
            return (int)Math.Max(0, Math.Min(nPERCENTAGE_MAX, lPercentage));
        }

        public static int GetNumberOfElementsFromEnumerable<T>(IEnumerable<T> _enumerable)
        {
            return (_enumerable == null) ? 0 : _enumerable.Count();
        }

        public static int Min(List<int> _liValues)
        {
            return _liValues.Min();
        }

        #endregion

        #region Files and directories

        /// <summary>
        /// Deletes all files and subfolders of the folder; the folder itself stays.
        /// </summary>
        public static void ClearDirectory(string _sDirectory)
        {
            DirectoryInfo di = new DirectoryInfo(_sDirectory);
            if (!di.Exists)
            {
                return;
            }

            foreach (FileInfo fi in di.GetFiles())
            {
                fi.Delete();
            }
            foreach (DirectoryInfo diSub in di.GetDirectories())
            {
                diSub.Delete(true);
            }
        }

        /// <summary>
        /// <c>true</c> if the folder does not exist or holds no files or folders.
        /// </summary>
        public static bool IsDirectoryEmpty(string _sDirectory)
        {
            return !Directory.Exists(_sDirectory) || !Directory.EnumerateFileSystemEntries(_sDirectory).Any();
        }

        #endregion

        #region Validation

        /// <summary>
        /// <c>true</c> for a host name or IP address (no scheme, no port).
        /// </summary>
        public static bool IsValidHostString(string _sHost)
        {
            return !string.IsNullOrEmpty(_sHost) && Uri.CheckHostName(_sHost) != UriHostNameType.Unknown;
        }

        /// <summary>
        /// <c>true</c> for an absolute http or https URL.
        /// </summary>
        public static bool IsValidUrlString(string _sUrl)
        {
            Uri uri;
            return Uri.TryCreate(_sUrl, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        #endregion

        #region UI

        /// <summary>
        /// Copies the text to the clipboard; null copies an empty text.
        /// </summary>
        public static void CopyTextToClipboard(string _sText)
        {
            IClipboard clipboard = new CSClipboardWrapper();
            clipboard.SetText(_sText ?? string.Empty);
        }

        /// <summary>
        /// Loads an image that is a WPF resource of the given assembly.
        /// </summary>
        /// <param name="_sAssemblyName">Name of the assembly holding the image.</param>
        /// <param name="_sRelativePath">Path of the image inside the assembly, e.g. "Images/Devices.png".</param>
        public static BitmapImage CreateBitmapImage(string _sAssemblyName, string _sRelativePath)
        {
            return new BitmapImage(new Uri(string.Format(sFORMAT_PACK_URI, _sAssemblyName, _sRelativePath), UriKind.Absolute));
        }

        #endregion

        #region Assembly and resources

        /// <summary>
        /// Reads title, product, company and copyright of this assembly; a missing attribute leaves
        /// its value unchanged.
        /// </summary>
        public static void GetCustomAttributesFromAssembly(ref string _sTitle, ref string _sProduct, ref string _sCompany, ref string _sCopyright)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();

            AssemblyTitleAttribute title = assembly.GetCustomAttribute<AssemblyTitleAttribute>();
            if (title != null)
            {
                _sTitle = title.Title;
            }
            AssemblyProductAttribute product = assembly.GetCustomAttribute<AssemblyProductAttribute>();
            if (product != null)
            {
                _sProduct = product.Product;
            }
            AssemblyCompanyAttribute company = assembly.GetCustomAttribute<AssemblyCompanyAttribute>();
            if (company != null)
            {
                _sCompany = company.Company;
            }
            AssemblyCopyrightAttribute copyright = assembly.GetCustomAttribute<AssemblyCopyrightAttribute>();
            if (copyright != null)
            {
                _sCopyright = copyright.Copyright;
            }
        }

        /// <summary>
        /// Version of this assembly, "1.2.3" or with revision "1.2.3.1523".
        /// </summary>
        public static string GetVersionFromExecutingAssembly(bool _fWithRevision)
        {
            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            return version.ToString(_fWithRevision ? 4 : 3);
        }

        /// <summary>
        /// Reads the XML schema embedded in this assembly whose resource name ends with "." + file name.
        /// </summary>
        public static XmlSchema GetXmlSchemaFromResources(string _sFileName)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            string sResourceName = assembly.GetManifestResourceNames().FirstOrDefault(s => s.EndsWith("." + _sFileName, StringComparison.Ordinal));
            if (sResourceName == null)
            {
                throw new FileNotFoundException(string.Format("Schema '{0}' is not embedded in the assembly.", _sFileName));
            }

            using (Stream stream = assembly.GetManifestResourceStream(sResourceName))
            {
                return XmlSchema.Read(stream, null);
            }
        }

        #endregion
    }
}
