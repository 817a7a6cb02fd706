using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;


namespace Dratalix.CS.ServiceApp
{
	//
	// CSConfig, CSConfigData correspond with the following configuration layout:
	// 	<ConfigData>
	// 		<Sections>
	// 			<Section>
	// 				<Parameters>
	// 					<Parameter Value="xxx" />
	// 				</Parameters>
	// 			</Section>
	// 		</Sections>
	// 	</ConfigData>
	//
	public class CSConfig : ICloneable {
		/// <summary>
		/// Namespace URI bound to the "sXSI" prefix on write; the prefix alias is cosmetic, readers
		/// match on this URI.
		/// </summary>
		public const string sNAME_SPACE_SCHEMA = "http://www.w3.org/2001/XMLSchema-instance";

		private ILogger m_log;
		private XmlDocument m_configDocument;
		private string m_sFilePathConfigTemplate;

		/// <summary>
		/// Replaced wholesale on every successful deserialize, so references to sections or
		/// parameters taken earlier no longer belong to this config after a read.
		/// </summary>
		private CSConfigData m_ConfigData;

		//================================================================================

		/// <summary>
		/// Default constructor
		/// </summary>
		/// <param name="log">Must be initialized => No 'null'ss allowed</param>
		public CSConfig(ILogger _log) : this(_log, (XmlDocument)null, string.Empty) { }


		/// <summary>
		/// Parametrized constructor 1
		/// </summary>
		/// <param name="log">Must be initialized => No 'null'ss allowed</param>
		/// <param name="_configDocument">Use this argument for XML configuring</param>
		/// <param name="_sFilePathConfigTemplate">Use this argument for creating template</param>
		public CSConfig(ILogger _log, XmlDocument _configDocument, string _sFilePathConfigTemplate)
		{
			if (_log == null)
				throw new ArgumentNullException(string.Format(ConstsExcept.sFORMAT_ARGUMENT_NULL_EXCEPTION, "_log"));

			m_log = _log;

			m_configDocument = _configDocument;
			m_sFilePathConfigTemplate = _sFilePathConfigTemplate;

			m_ConfigData = new CSConfigData();

			// A document takes priority over the template path; with neither given, the config
			// starts empty and nothing is read.
			if ((_configDocument != null) ||
				(!string.IsNullOrEmpty(_sFilePathConfigTemplate)))
				Read(m_configDocument, m_sFilePathConfigTemplate);
		}

		/// <summary>
		/// Copy constructor
		/// </summary>
		public CSConfig(CSConfig _config)
		{
			if (_config == null)
				throw new ArgumentNullException(string.Format(ConstsExcept.sFORMAT_ARGUMENT_NULL_EXCEPTION, "_config"));

			m_log = _config.m_log;

			// The document is cloned so the copy cannot change the source's XmlDocument; the
			// config data is deep-copied the same way.
			m_configDocument = null;
			if (_config.m_configDocument != null)
				m_configDocument = (XmlDocument)_config.m_configDocument.Clone();

			// Throws if the source template path is null, which the constructors allow; the
			// single-argument constructor passes string.Empty instead.
			m_sFilePathConfigTemplate = string.Copy(_config.m_sFilePathConfigTemplate);

			m_ConfigData = CSConfigData.Copy(_config.m_ConfigData);
		}

		//
		// void Clear()
		// 	Clears m_ConfigData
		//
		public void Clear() { m_ConfigData.Clear(false); }

		//================================================================================

		/// <summary>
		/// Implementation of 'ICloneable' interface
		/// </summary>
		public object Clone() { return new CSConfig(this); }

		//
		// bool ContainsParameterByName(string _sSectionName, string _sParameterName)
		// 	Pruefen ob die Parameter eine bestimmte Bezeichnung vorhanden ist
		//
		public bool ContainsParameterByName(string _sSectionName, string _sParameterName)
		{ return m_ConfigData.ContainsParameterByName(_sSectionName, _sParameterName); }

		//
		// bool ContainsSectionByName(string _sSectionName)
		// 	Prueft ob es eine bestimmte Section vorhanden ist
		//
		public bool ContainsSectionByName(string _sSectionName)
		{ return m_ConfigData.ContainsSectionByName(_sSectionName); }

		/// <summary>
		/// Throws NullReferenceException on a null argument, unlike the copy constructor, which
		/// throws ArgumentNullException.
		/// </summary>
		public static CSConfig Copy(CSConfig _config) { return _config.Clone() as CSConfig; }

		//================================================================================

		/// <summary>
		/// Add new Parameter in given existing Section
		/// </summary>
		public bool AddParameterToSection(CSSection _section, CSParameterBase _parameter)
		{
			if (_section == null)
				return false;

			if (_parameter == null)
				return false;

			return m_ConfigData.AddParameterToSection(_section, _parameter);
		}

		/// <summary>
		/// Add new Parameter range in given existing Section
		/// </summary>
		public bool AddParametersToSection(CSSection _section, List<CSParameterBase> _liParameters)
		{
			if (_section == null)
				return false;

			if (_liParameters == null)
				return false;

			return m_ConfigData.AddParametersToSection(_section, _liParameters);
		}

		/// <summary>
		/// Add new Section only, if a Section with the same name not already exists
		/// </summary>
		/// <returns>true, if Section was added</returns>
		public bool AddSection(CSSection _section)
		{
			if (_section == null)
				return false;

			return m_ConfigData.AddSection(_section);
		}

		/// <summary>
		/// Create new Section if there are no Sections with the same name
		/// </summary>
		/// <returns>Null, if Section already exists</returns>
		public CSSection CreateAndAddSection(string _sSectionName)
		{
			if (string.IsNullOrEmpty(_sSectionName))
				return null;

			return m_ConfigData.CreateAndAddSection(_sSectionName);
		}

		/// <summary>
		/// Gets Section by unique name
		/// </summary>
		public CSSection GetSectionByName(string _sSectionName)
		{
			if (string.IsNullOrEmpty(_sSectionName))
				return null;

			return m_ConfigData.GetSectionByName(_sSectionName);
		}

		/// <summary>
		/// Gets a Parameter by unique Section and Parameter name
		/// </summary>
		public CSParameterBase GetParameterByName(string _sSectionName, string _sParamName)
		{ return m_ConfigData.GetParameterByName(_sSectionName, _sParamName); }

		//================================================================================

		/// <summary>
		/// Deserializes configuration document from XML format
		/// </summary>
		/// <param name="configDocument">Configuration document</param>
		/// <param name="filePathConfigTemplate">Configuration file path template</param>
		private void Read(XmlDocument _configDocument, string _sFilePathConfigTemplate)
		{
			// Prio: _configDocument has the highest argument prio!
			if (_configDocument != null)
			{
				// A document source never falls back to the template file, even when deserializing
				// it fails.
				ReadFromXMLDocument(_configDocument);
				return;
			}

			ReadFromFile(_sFilePathConfigTemplate);
		}

		/// <summary>
		/// Deserializes configuration document from XML format from file
		/// </summary>
		public bool ReadFromFile(string _sFilePath)
		{
			bool isSuccess = false;
			XmlTextReader xtr = null;

			try
			{
				xtr = new XmlTextReader(_sFilePath);
				// A null resolver stops external DTDs and entities from being fetched while
				// reading.
				xtr.XmlResolver = null;
				isSuccess = Deserialize(xtr);
			}
			catch (Exception exc)
			{
				// Errors are logged and reported as false; the previous m_ConfigData stays in
				// place when deserializing throws.
				m_log.Error("Error reading configuration '{0}'", _sFilePath + "; " + exc.Message);
			}
			finally
			{
				if (xtr != null)
					xtr.Close();
			}

			return isSuccess;
		}

		/// <summary>
		/// Deserializes configuration document from XML format from stream
		/// </summary>
		/// <param name="_stream">Must be valid MemoryStream, also Position must be valid</param>
		public bool ReadFromStream(MemoryStream _stream)
		{
			bool isSuccess = false;
			XmlTextReader xtr = null;

			try
			{
				// Rewinds regardless of the caller's position, so the whole stream is always read
				// from the start.
				_stream.Position = 0;

				xtr = new XmlTextReader(_stream);
				xtr.XmlResolver = null;
				isSuccess = Deserialize(xtr);
			}
			catch (Exception exc)
			{
				m_log.Error("Error reading configuration '{0}'", exc.Message);
			}
			finally
			{
				if (xtr != null)
					xtr.Close();
			}

			return isSuccess;
		}

		/// <summary>
		/// Deserializes configuration document from XML format from XML document
		/// </summary>
		public void ReadFromXMLDocument(XmlDocument _configDocument)
		{
			// The document is round-tripped through a stream so it goes through the same
			// XmlSerializer path as files; the result of ReadFromStream is dropped, so failures
			// show only in the log.
			MemoryStream memoryStream = new MemoryStream();
			_configDocument.Save(memoryStream);
			memoryStream.Position = 0;

			ReadFromStream(memoryStream);
		}

		/// <summary>
		/// Deserialize XML to CSConfigData object
		/// </summary>
		/// <param name="xtr">Data is provided by this XML text reader</param>
		private bool Deserialize(XmlTextReader _xtr)
		{
			bool isSuccess = false;
			XmlSerializer xsrl = null;

			try
			{
				xsrl = new XmlSerializer(typeof(CSConfigData));
				// Assigned only on success; a parse failure rethrows before this, leaving the old
				// data untouched.
				m_ConfigData = (CSConfigData)xsrl.Deserialize(_xtr);
				isSuccess = true;
			}
			catch (Exception exc)
			{
				m_log.Error("Error deserializing configuration '{0}'", exc.Message);
				// Rethrown so the caller's catch logs it too and returns false; the error is
				// therefore logged twice.
				throw;
			}

			return isSuccess;
		}

		//================================================================================

		public bool SetParameterInSection(CSSection _section, CSParameterBase _parameter, bool _fAddIfNotExists = true)
		{ return m_ConfigData.SetParameterInSection(_section, _parameter, _fAddIfNotExists); }

		public bool SetParameterInSectionByName(string _sSectionName, CSParameterBase _parameter, bool _fAddIfNotExists = true)
		{ return m_ConfigData.SetParameterInSectionByName(_sSectionName, _parameter, _fAddIfNotExists); }

		/// <summary>
		/// True only if at least one section or parameter was removed; it says nothing about what
		/// remains.
		/// </summary>
		public bool RemoveUnused() { return (m_ConfigData.RemoveAllUnused() > 0); }

		//================================================================================

		/// <summary>
		/// Serializes configuration document to XML format to file
		/// </summary>
		/// <param name="_sFilePath">File path to configuration  document</param>
		public bool WriteToFile(string _sFilePath)
		{
			// Starts true and is cleared only in the catch, so any exception during serialize or
			// flush reports false.
			bool isSuccess = true;
			XmlTextWriter writer = null;

			try
			{
				XmlSerializer xsrl = new XmlSerializer(typeof(CSConfigData));
				writer = new XmlTextWriter(_sFilePath, Encoding.UTF8);

				// Create Namespace with alias 'sXSI'
				XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
				ns.Add("sXSI", sNAME_SPACE_SCHEMA);

				writer.Formatting = Formatting.Indented;

				// Add created Namespace with alias 'sXSI' to serialization
				xsrl.Serialize(writer, m_ConfigData, ns);

				writer.Flush();
			}
			catch (Exception exc)
			{
				isSuccess = false;
				m_log.Error("Error writing configuration '{0}'", _sFilePath + "; " + exc.Message);
			}
			finally
			{
				if (writer != null)
					writer.Close();
			}

			return isSuccess;
		}

		/// <summary>
		/// Serializes configuration document to XML format to stream
		/// </summary>
		public MemoryStream WriteToStream()
		{
			XmlSerializer xsrl = null;
			XmlTextWriter writer = null;
			MemoryStream stream = new MemoryStream();

			try
			{
				// Serialized into a scratch stream first, then copied into the returned one; on
				// failure the returned stream is empty, not null.
				MemoryStream ms = new MemoryStream();

				xsrl = new XmlSerializer(typeof(CSConfigData));
				writer = new XmlTextWriter(ms, Encoding.UTF8);

				// Create Namespace with alias 'sXSI'
				XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
				ns.Add("sXSI", sNAME_SPACE_SCHEMA);

				writer.Formatting = Formatting.Indented;
				// Add created Namespace with alias 'sXSI' to serialization
				xsrl.Serialize(writer, m_ConfigData, ns);
				// Copied before the flush below, so any bytes still buffered in the writer are not
				// in the result.
				ms.WriteTo(stream);
				stream.Position = 0;
				writer.Flush();
			}
			catch (Exception exc)
			{
				m_log.Error("Error writing configuration '{0}'", exc.Message);
			}
			finally
			{
				if (writer != null)
					writer.Close();
			}

			return stream;
		}

		/// <summary>
		/// Serializes configuration document to XML document
		/// </summary>
		public XmlDocument WriteToXMLDocument()
		{
			XmlDocument xDoc = new XmlDocument();

			MemoryStream stream = WriteToStream();

			// An empty stream means serialization failed or wrote nothing; an empty XmlDocument is
			// returned instead of throwing on Load.
			if ((stream != null) &&
				(stream.Length > 0))
			{
				stream.Position = 0;
				xDoc.Load(stream);
			}

			return xDoc;
		}
	};
}
