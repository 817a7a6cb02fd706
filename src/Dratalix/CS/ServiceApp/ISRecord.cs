/*
 * Declares an S-record image held as raw record text, record blocks and binary data blocks,
 * together with address bounds and sizes. DataSize is read-only, while LongDataSize is a settable
 * 64-bit value. RecordCount is nullable, so a missing count differs from zero. SaveToFileAsXml
 * returns a bool and passes error text back through a ref string.
 */
using Dratalix.CS.ServiceApp.Data.Persister;
using System.Collections.Generic;

namespace Dratalix.CS.ServiceApp
{
	/// <summary>
	/// Interface ISRecord
	/// </summary>
	public interface ISRecord
	{
		//Methods
		#region Methods

		string[]							SRecData { get; set; }
		List<SRecordBlock>					SRecordBlocks { get; set; }
		List<BinaryDataBlock>				BinaryDataBlocks { get; set; }
		uint								MinAddress { get; set; }
		uint								MaxAddress { get; set; }
		ulong								LongDataSize { get; set; }
		uint								DataSize { get; }
		ushort?								RecordCount { get; set; }

		BlockHeaderInfo						BlockHeaderInfo {get; set; }


		//Functions
		#region Functions
		void								GenerateBinaryData();

		bool								SaveToFileAsXml( string _sFilePath, ref string _sErrorInfo );

		#endregion

		#endregion
	}
}
