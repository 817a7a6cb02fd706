using Dratalix.CS.ServiceApp.Data.Persister;
using DranoTra.Ets.Sdk.Project;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Dratalix.CS.ServiceApp.Data
{
	/// <summary>
	/// Data manager over the add-in data of the ETS project. Single entries are read, written and
	/// deleted through the wrapped persister; the name based lookups walk the project's add-in data
	/// and see only the entries whose AddinId equals the app id.
	/// </summary>
	public class CSAddinDataManager : IDataManager
	{
		#region Members

		private readonly ILogger			m_log;
		private readonly IProject			m_project;
		private readonly string				m_sAppId;
		private readonly IDataPersister		m_dataPersister;

		#endregion

		#region Constructors

		public CSAddinDataManager( ILogger _log, IProject _project, string _sAppId, IDataPersister _dataPersister )
		{
			if (_log == null)
			{
				throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_log"));
			}
			if (string.IsNullOrEmpty(_sAppId))
			{
				throw new ArgumentException(string.Format("Argument is not valid. ['{0}' must not be 'null' or empty]", "_sAppId"));
			}
			if (_dataPersister == null)
			{
				throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_dataPersister"));
			}

			m_log								= _log;
			m_project							= _project;
			m_sAppId							= _sAppId;
			m_dataPersister						= _dataPersister;
		}

		#endregion

		#region IDataPersister Members

		public bool DeleteDataEntry( string _sName )
		{
			return m_dataPersister.DeleteDataEntry(_sName);
		}

		public IDataEntry ReadDataEntry( string _sName )
		{
			return m_dataPersister.ReadDataEntry(_sName);
		}

		public bool WriteDataEntry( IDataEntry _dataEntry, bool _fOverwriteExisting = true )
		{
			return m_dataPersister.WriteDataEntry(_dataEntry, _fOverwriteExisting);
		}

		#endregion

		#region IItemExistence Members

		/// <summary>
		/// True when the project holds at least one entry of this add-in.
		/// </summary>
		public bool Exists()
		{
			return GetNamesOfDataEntries(null).Count > 0;
		}

		#endregion

		#region IDataManager Members

		public void DeleteDataEntriesByRegExPattern( string _sRegExPattern )
		{
			// The names are collected first, so deleting never changes the collection being walked.
			foreach (string sName in GetNamesOfDataEntries(_sRegExPattern))
			{
				if (!DeleteDataEntry(sName))
				{
					m_log.Warning("Add-in data '{0}' could not be deleted", sName);
				}
			}
		}

		public bool ExistsDataEntryByName( string _sName )
		{
			return GetNamesOfDataEntries(null).Contains(_sName);
		}

		public bool ExistsDataEntryByRegExPattern( string _sRegExPattern )
		{
			return GetNamesOfDataEntries(_sRegExPattern).Count > 0;
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Names of this add-in's entries; with a pattern only those the pattern matches.
		/// </summary>
		private List<string> GetNamesOfDataEntries( string _sRegExPattern )
		{
			List<string> liNames				= new List<string>();
			foreach (IAddinData addinData in m_project.AddinData)
			{
				if (addinData.AddinId != m_sAppId)
				{
					continue;
				}
				if ((_sRegExPattern == null) || Regex.IsMatch(addinData.Name, _sRegExPattern))
				{
					liNames.Add(addinData.Name);
				}
			}

			return liNames;
		}

		#endregion
	}
}
