/*
 * Converts a dotted three-part address between its text form and a packed 16-bit value. Parsing
 * rejects null, empty and pattern-failing text, splits on the separator and parses each part as a
 * byte. It then packs the first part into the top four bits, the second into the next four and the
 * third into the low byte. Formatting undoes the same shifts and masks.
 */
using System;
using System.Text.RegularExpressions;

namespace Dratalix.CS.KnxEtsAppLibrary.Converter
{
	public static class Convert
	{
		#region Consants

		private const char cPHYS_ADDRESS_SEPARATOR = '.';
		private const int nPHYS_ADDRESS_PARTS = 3;
		/// <summary>
		/// The first two parts must be 0 to 15 so each fits in four bits, and the third must be 0
		/// to 255 so it fits in a byte.
		/// </summary>
		public const string sREGEX_PATTERN_PHYS_ADDRESS = @"^((0?[0-9]|1[0-5]).(0?[0-9]|1[0-5]).([01]?[0-9]?[0-9]|2[0-4][0-9]|25[0-5]))$";

		#endregion
		
		#region Methods
		
		#region PhysicalAdress

			public static UInt16 PhysAddressAsStringToUInt16(string _sPhysAddress)
		{
			if (_sPhysAddress == null)
			{
				// NOTE: Never NULL!
				throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_sPhysAddress"));
			}

			if (_sPhysAddress.Length == 0)
			{
				throw new ArgumentException(string.Format("Argument is not valid. ['{0}' must not be empty]", "_sPhysAddress"));
			}

			const string sMESSAGE = "_sPhysAddress contains no valid phys. address! [" + "{0}" + "]";
			string sTextAssert = sMESSAGE.Replace("{0}", _sPhysAddress);
			
			if (false == Regex.IsMatch(_sPhysAddress, sREGEX_PATTERN_PHYS_ADDRESS))
			{
				throw new ArgumentException(sTextAssert);
			}
			
			string[] aAddressItems = _sPhysAddress.Split(cPHYS_ADDRESS_SEPARATOR);
			if (aAddressItems.Length != nPHYS_ADDRESS_PARTS)
			{
				throw new ArgumentException(sTextAssert);
			}

			Byte[] aBytes = new Byte[nPHYS_ADDRESS_PARTS];

			for (int nIndex = 0; nIndex < nPHYS_ADDRESS_PARTS; nIndex++)
			{
				try
				{
					aBytes[nIndex] = System.Convert.ToByte(aAddressItems[nIndex]);
				}
				catch
				{
					sTextAssert = sMESSAGE.Replace("{0}", _sPhysAddress);
					throw new ArgumentException(sTextAssert);
				}
			}

			// Example: "1.2.3" gives (1 << 4) | 2 = 0x12, then (0x12 << 8) | 3 = 0x1203, which is
			// 4611.
			UInt16 rMostSignificantValue = (ushort)((aBytes[0] << 4) | (aBytes[1]));
			UInt16 rLeastSignificantValue = aBytes[2];

			UInt16 rResult = (ushort)((rMostSignificantValue << 8) | (rLeastSignificantValue));

			return rResult;
		}

		public static string PhysAddressAsUInt16ToString(ushort _wPhysAddress, bool _fLeadingZeros = false)
		{
			UInt16 rHighWord = (ushort)(_wPhysAddress >> 8);
			UInt16 rAreaValue = (ushort)(rHighWord >> 4);
			UInt16 rLineValue = (ushort)(rHighWord & 0xF);
			UInt16 rDeviceValue = (ushort)(_wPhysAddress & 0xFF);

			string sAddressText = "{0}.{1}.{2}";
			if(_fLeadingZeros)
			{
				// With leading zeros the same value prints as "01.02.003".
				sAddressText = "{0:D2}.{1:D2}.{2:D3}";
			}

			string sResult = string.Format(sAddressText, rAreaValue, rLineValue, rDeviceValue);

			return sResult;
		}

		#endregion

		#endregion		
	}
}
