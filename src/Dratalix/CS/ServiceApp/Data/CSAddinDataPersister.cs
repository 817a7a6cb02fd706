using Dratalix.CS.ServiceApp.Data.Persister;
using DranoTra.Ets.Sdk.Project;
using System;
using System.IO;
using System.Xml;

namespace Dratalix.CS.ServiceApp.Data
{
	/// <summary>
	/// Keeps named data blocks in the add-in data of the ETS project. Only entries whose AddinId
	/// equals the app id belong to this add-in; entries of other add-ins are never read, changed or
	/// deleted. An XML document is stored as the bytes of the saved document.
	/// </summary>
	public class CSAddinDataPersister : IDataPersister, IXmlPersister
	{
		#region Members

		private readonly ILogger			m_log;
		private readonly IProject			m_project;
		private readonly string				m_sAppId;

		#endregion

		#region Constructors

		public CSAddinDataPersister( ILogger _log, IProject _project, string _sAppId )
		{
			if (_log == null)
			{
				throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_log"));
			}
			if (string.IsNullOrEmpty(_sAppId))
			{
				throw new ArgumentException(string.Format("Argument is not valid. ['{0}' must not be 'null' or empty]", "_sAppId"));
			}

			m_log								= _log;
			m_project							= _project;
			m_sAppId							= _sAppId;
		}

		#endregion

		#region IDataPersister Members

		/// <summary>
		/// Returns false if no entry of this add-in has the name or the project refuses the delete.
		/// </summary>
		public bool DeleteDataEntry( string _sName )
		{
			IAddinData addinData				= FindAddinData(_sName);
			if (addinData == null)
			{
				return false;
			}

			try
			{
				m_project.AddinData.Delete(addinData);
				return true;
			}
			catch (Exception e)
			{
				m_log.Error("Add-in data '{0}' not deleted: {1}", _sName, e.Message);
				return false;
			}
		}

		/// <summary>
		/// Returns null if no entry of this add-in has the name.
		/// </summary>
		public IDataEntry ReadDataEntry( string _sName )
		{
			IAddinData addinData				= FindAddinData(_sName);
			if (addinData == null)
			{
				return null;
			}

			return new DataEntry(addinData.Name, addinData.Data);
		}

		/// <summary>
		/// An existing entry keeps its place and gets the new data; without the overwrite flag it is
		/// left as it is and false is returned.
		/// </summary>
		public bool WriteDataEntry( IDataEntry _dataEntry, bool _fOverwriteExisting = true )
		{
			try
			{
				IAddinData addinData			= FindAddinData(_dataEntry.Name);
				if (addinData != null)
				{
					if (!_fOverwriteExisting)
					{
						return false;
					}
					addinData.Data				= _dataEntry.Data;
				}
				else
				{
					m_project.AddinData.Add(_dataEntry.Name, _dataEntry.Data);
				}
				return true;
			}
			catch (Exception e)
			{
				m_log.Error("Add-in data '{0}' not written: {1}", _dataEntry.Name, e.Message);
				return false;
			}
		}

		#endregion

		#region IXmlPersister Members

		/// <summary>
		/// The document is null when the entry is absent, empty or not readable as XML.
		/// </summary>
		public void ReadXmlDocument( string _sName, out XmlDocument _xmlDoc )
		{
			_xmlDoc								= null;

			IDataEntry dataEntry				= ReadDataEntry(_sName);
			if ((dataEntry == null) || (dataEntry.Data == null) || (dataEntry.Data.Length == 0))
			{
				return;
			}

			try
			{
				XmlDocument xmlDoc				= new XmlDocument();
				using (MemoryStream ms = new MemoryStream(dataEntry.Data))
				{
					xmlDoc.Load(ms);
				}
				_xmlDoc							= xmlDoc;
			}
			catch (Exception e)
			{
				m_log.Error("Add-in data '{0}' is no valid XML document: {1}", _sName, e.Message);
			}
		}

		public void WriteXmlDocument( string _sName, XmlDocument _xmlDoc, bool _fOverrideIfExists = true )
		{
			byte[] baData;
			using (MemoryStream ms = new MemoryStream())
			{
				_xmlDoc.Save(ms);
				baData							= ms.ToArray();
			}

			WriteDataEntry(new DataEntry(_sName, baData), _fOverrideIfExists);
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Walks the collection instead of using the name indexer, which also wraps a missing
		/// entry; the first entry of this add-in with the name is returned, else null.
		/// </summary>
		private IAddinData FindAddinData( string _sName )
		{
			foreach (IAddinData addinData in m_project.AddinData)
			{
				if ((addinData.Name == _sName) && (addinData.AddinId == m_sAppId))
				{
					return addinData;
				}
			}

			return null;
		}

		#endregion
	}
}
