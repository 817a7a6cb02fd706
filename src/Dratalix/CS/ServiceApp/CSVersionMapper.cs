/*
 * Decides whether a build ID gets base 16 or the default base 10. The first two bytes form a
 * big-endian group number and the next two form a number. A build ID gets 16 only when its group
 * is in the table and its number does not exceed that group's listed maximum. The constructor
 * fills the table, so GetBaseFromBuildId works straight after construction.
 */
using System.Collections.Generic;

namespace Dratalix.CS.ServiceApp
{
	// This technique is used to set and also change (only for debug purpose) the value of EtsFileFormatBase = 10 or 16 from Plugin.
	public class CSVersionMapper
	{
		#region Fields

		/// <summary>
		/// Maps a group number to the highest number that still yields base 16. Only
		/// InitDefaultVersionMapping writes to it.
		/// </summary>
		private Dictionary<ushort, ushort> m_dicVersionMapping;

		#endregion

		#region Constructors

		public CSVersionMapper()
		{
			m_dicVersionMapping = new Dictionary<ushort, ushort>();

			InitDefaultVersionMapping();
		}

		#endregion

		#region Member functions

		private void InitDefaultVersionMapping()
		{
			// Add throws on a duplicate key, so the table is emptied first in case this runs on a
			// filled table.
			m_dicVersionMapping.Clear();

			m_dicVersionMapping.Add(( ushort ) 480, ( ushort ) 35);
			m_dicVersionMapping.Add(( ushort ) 482, ( ushort ) 58);
			m_dicVersionMapping.Add(( ushort ) 484, ( ushort ) 42);
			m_dicVersionMapping.Add(( ushort ) 490, ( ushort ) 36);
			m_dicVersionMapping.Add(( ushort ) 494, ( ushort ) 9);
		}

		#region Properties

		public int GetBaseFromBuildId(byte[] _baBuildId)
		{
			const int nBASE_DEFAULT = 10;

			if (_baBuildId == null)
			{
				return nBASE_DEFAULT;
			}

			ushort nGroupNo = GetGroupNoFromBuildId(_baBuildId);
			ushort nNumber = GetNumberFromBuildId(_baBuildId);
			ushort nNumberMax;

			// Example: bytes 01 E0 00 20 give group 480 and number 32. Since 32 is at most 35, the
			// method returns 16. An unlisted group, or a number above its maximum, falls through
			// to 10.
			if (m_dicVersionMapping.TryGetValue(nGroupNo, out nNumberMax))
			{
				if (nNumber <= nNumberMax)
				{
					return 16;
				}
			}

			return nBASE_DEFAULT;
		}

		// Upper 2 bytes of BuildID is being returned as GroupNo
        private static ushort GetGroupNoFromBuildId(byte[] _baBuildId)
        {
            if (_baBuildId == null)
            {
                return 0;
            }

            if (_baBuildId.Length < 2)
            {
                return 0;
            }

            return  (ushort)((_baBuildId[0] << 8) + _baBuildId[1]);
        }

		// Lower 2 bytes of BuildID is being returned as Number
        private static ushort GetNumberFromBuildId(byte[] _baBuildId)
        {
            if (_baBuildId == null)
            {
                return 0;
            }

            // A two- or three-byte array yields number 0 here, so a listed group still returns 16.
            if (_baBuildId.Length < 4)
            {
                return 0;
            }

            return (ushort)((_baBuildId[2] << 8) + _baBuildId[3]);
        }

		#endregion
		#endregion
	}
}
