/*
 * Loads a release-notes XML document from a memory stream, keeps a byte copy of it in Data, and
 * turns each language child of its Meta root into one CSLanguageDependentMetaReleaseNotes holding
 * changelog lines and release-note lines. The stream constructor chains to the logger constructor
 * to get an empty list, copies the bytes, then calls ReadFromXml, which validates against the
 * embedded Releasenotes.xsd while loading. A schema error raised in the validation handler
 * surfaces as an exception inside ReadFromXml. ReadFromXml records its message in LastErrorMsg and
 * returns false, and the constructor then throws that message, so a failed load never yields an
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Schema;

namespace Dratalix.CS.ServiceApp
{
    public class CSMetaReleaseNotes
    {
        #region Constructors

        /// <summary>
        /// Starts with an empty, writable list and null Data; nothing is parsed.
        /// </summary>
        public CSMetaReleaseNotes(ILogger _log)
            : this(_log, new List<CSLanguageDependentMetaReleaseNotes>())
        {
        }

        /// <summary>
        /// The caller's list is kept by reference, so entries that ReadFromXml adds later, and
        /// edits the caller makes, show up on both sides. Data stays null on this path.
        /// </summary>
        public CSMetaReleaseNotes(ILogger _log, List<CSLanguageDependentMetaReleaseNotes> _liLanguageDependentMetaReleaseNotes)
        {
            m_log = _log;

            m_baData = null;

            m_liLanguageDependentMetaReleaseNotes = _liLanguageDependentMetaReleaseNotes;

            m_sLastErrorMsg = String.Empty;
        }

        public CSMetaReleaseNotes(ILogger _log, MemoryStream _msXml)
            : this(_log)
        {
            // Rewinding matters for the XmlReader that ReadFromXml creates on this same stream.
            // ToArray copies the whole buffer whatever the position, so Data always holds the
            // complete document.
            _msXml.Position = 0; // Reset Stream
            m_baData = _msXml.ToArray();
            
            // LastErrorMsg then holds the text of the first validation error or load exception,
            // and it becomes the message of the thrown Exception.
            if (!ReadFromXml(_msXml))
            {
                throw new Exception(m_sLastErrorMsg);
            }
        }
        #endregion Constructors

        #region Constants

        public const string sFILE_NAME = "Releasenotes.xml";

        public const string sFILE_NAME_XSD = "Releasenotes.xsd";
        #endregion Constants

        #region Member Vars

        ILogger m_log;

        /// <summary>
        /// Raw bytes of the XML the instance was read from; null unless the instance was built from
        /// a stream. CSUpdateFileManager passes these bytes on unchanged as the release-notes
        /// payload.
        /// </summary>
        byte[] m_baData;

        List<CSLanguageDependentMetaReleaseNotes> m_liLanguageDependentMetaReleaseNotes;

        /// <summary>
        /// Reset to empty at the start of each ReadFromXml and set to the exception message when
        /// the read fails.
        /// </summary>
        string m_sLastErrorMsg;
        
        #endregion Member Vars

        #region Properties

        public byte[] Data
        {
            get
            {
                return m_baData;
            }
        }

        public List<CSLanguageDependentMetaReleaseNotes> LanguageDependentMetaReleaseNotesList
        {
            get
            {
                return m_liLanguageDependentMetaReleaseNotes;
            }
            set
            {
                m_liLanguageDependentMetaReleaseNotes = value;
            }
        }

        public string LastErrorMsg
        {
            get
            {
                return m_sLastErrorMsg;
            }
        }
        #endregion Properties

        #region Methods

        /// <summary>
        /// Called by the validating reader during Load. A warning is only logged and loading goes
        /// on. An error is logged and thrown, which aborts Load and lands in ReadFromXml's catch
        /// block, so the first schema error ends the read.
        /// </summary>
        private void OnSettings_ValidationEventHandler(object sender, ValidationEventArgs e)
        {
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);

            // Display any warnings or errors.
            if (e.Severity == XmlSeverityType.Warning)
            {
                m_log.Warning("Validation warning when loading: {0}", e.Message);
            }
            else
            {
                if (e.Severity == XmlSeverityType.Error)
                {
                    m_log.Error("Validation error when loading: {0}", e.Message);
                    throw new Exception(e.Message);
                }
            }

            m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);
        }

        private bool ReadFromXml(MemoryStream _msXml)
        {
            m_log.Debug("Function '{0}.{1}(...)' Start", GetType().Name, new StackFrame().GetMethod().Name);
            bool bRet = true;
            XmlReader reader = null;

            m_sLastErrorMsg = String.Empty;

            try
            {
                // Valiate the XML written by the user with the provided schema
                XmlReaderSettings settings = new XmlReaderSettings();
                // Inline DTDs are parsed, while the null resolver stops external references from
                // being fetched.
                settings.DtdProcessing = DtdProcessing.Parse;
                settings.XmlResolver = null;
                settings.ValidationType = ValidationType.Schema;
                // If getting or adding the schema throws, the catch block below reports it like
                // any other read failure.
                settings.Schemas.Add(CSHelper.GetXmlSchemaFromResources(sFILE_NAME_XSD));
                settings.ValidationEventHandler += new ValidationEventHandler(OnSettings_ValidationEventHandler);

                reader = XmlReader.Create(_msXml, settings);
                XmlDocument metaDocument = new XmlDocument();
                metaDocument.Load(reader);
                CSLanguageDependentMetaReleaseNotes languageDependentMetaReleaseNote;

                // Top-level nodes include the XML declaration as well as the root element. Only an
                // element named Meta is read, and a document with any other root yields no
                // entries.
                foreach (XmlNode node in metaDocument.ChildNodes)
                {
                    if (node.LocalName == "Meta")
                    {
                        foreach (XmlNode languageNode in node.ChildNodes)
                        {
                            // Each child of Meta is one language, and its element name is
                            // lowercased: <DE> and <de> both give "de".
                            String sLanguage = languageNode.LocalName.ToLower();
                            List<string> liReleaseNotes = new List<string>();
                            List<string> liChangelog = new List<string>();
                            foreach (XmlNode releaseNotesElementNode in languageNode.ChildNodes)
                            {
                                String sNodeName = releaseNotesElementNode.LocalName;
                                // Only Changelog and Releasenotes children are read, and any other
                                // element name is ignored. Each child of those blocks adds its
                                // InnerText as one line, in document order. Repeated blocks of the
                                // same kind append to the same list.
                                switch (sNodeName)
                                {
                                    case "Changelog":
                                        foreach (XmlNode node1 in releaseNotesElementNode.ChildNodes)
                                        {
                                            liChangelog.Add(node1.InnerText);
                                        }
                                        break;
                                    case "Releasenotes":
                                        foreach (XmlNode node1 in releaseNotesElementNode.ChildNodes)
                                        {
                                            liReleaseNotes.Add(node1.InnerText);
                                        }
                                        break;
                                }
                            }
                            // An entry is added for every language element, even when both lists
                            // are empty. A language that appears twice yields two entries.
                            languageDependentMetaReleaseNote = new CSLanguageDependentMetaReleaseNotes(sLanguage, liChangelog, liReleaseNotes);
                            LanguageDependentMetaReleaseNotesList.Add(languageDependentMetaReleaseNote);
                        }
                    }
                }
            }
            catch (Exception e)
            { // Xml-Validation failed!
                bRet = false;
                m_sLastErrorMsg = e.Message;
                m_log.Report("Import of xml file failed. Exception: {0}", e.Message);
                m_log.Error("Function '{0}.{1}(...)': Exception: {2}", GetType().Name, new StackFrame().GetMethod().Name, e.ToString());
            }
            finally
            {
                // The reader is closed on both the success path and the failure path. The caller's
                // stream stays open, because CloseInput is left at its default.
                if (reader != null)
                {
                    reader.Close();
                }
            }

            m_log.Debug("Function '{0}.{1}(...)' End", GetType().Name, new StackFrame().GetMethod().Name);
            return bRet;
        }
        #endregion Methods
    }
}
