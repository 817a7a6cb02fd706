using System;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.IO;
using System.IO.Compression;


namespace Dratalix.CS.ServiceApp
{
   /// <summary>
   /// The root element name must stay equal to sNAME, or IsNameValid stops matching serialized
   /// containers.
   /// </summary>
   [XmlRoot("UpdateContainerData")]
   public class UpdateContainerData : IUpdateContainerData
   {
      #region Constants

      /// <summary>
      /// Name of class for serialization.
      /// </summary>
      public const string sNAME = "UpdateContainerData";

      /// <summary>
      /// Name space schema.
      /// </summary>
      public const string sNAME_SPACE_SCHEMA = "http://www.w3.org/2001/XMLSchema-instance";
      #endregion Constants


      #region Members
      /// <summary>
      /// Files with update data.
      /// </summary>
      private UpdateContainerFiles m_files;
      #endregion Members


      #region Properties
      #region IUpdateContainerData Member
      /// <summary>
      /// Returns the update container files.
      /// </summary>
      [XmlArray("Files")]
      [XmlArrayItem("File")]
      public UpdateContainerFiles Files
      {
         get
         {
            return m_files;
         }
      }
      #endregion
      #endregion Properties


      #region Constructor/Destructor
      /// <summary>
      /// Default constructor.
      /// </summary>
      public UpdateContainerData()
      {
         // Files is get-only, so XmlSerializer fills this same instance during deserialization; it
         // must exist before reading.
         m_files = new UpdateContainerFiles();
      }
      #endregion Constructor/Destructor


      #region Public methods
      /// <summary>
      /// Clears the update container data.
      /// </summary>
      public void Clear(bool _fDeep = false)
      {
         // A deep clear empties each file's own collections as well, which also affects any other
         // holder of those file objects.
         if (_fDeep)
         {
            foreach (UpdateContainerFile ucf in m_files)
            {
               ucf.Clear();
            }
         }
         m_files.Clear();
      }

      /// <summary>
      /// Checks whether the XML name found in the container is valid.
      /// </summary>
      /// <param name="_sName"></param>
      /// <returns></returns>
      static public bool IsNameValid(string _sName)
      {
         return _sName == sNAME;
      }

      /// <summary>
      /// Returns an object containing the given update container data.
      /// 
      /// A <see cref="System.ArgumentException">System.ArgumentException</see> will be thrown, if the data cannot be deserialized.
      /// 
      /// </summary>
      /// <param name="_baData"></param>
      /// <returns></returns>
      static public IUpdateContainerData CreateFromByteArray(byte[] _baData)
      {
         if (_baData == null)
         {
            throw new ArgumentNullException(string.Format(
               "Argument is not valid. ['{0}' must not be 'null']", "_baData"));
         }
         // Empty input is rejected before parsing, so a zero-length buffer never reaches the XML
         // reader.
         if (_baData.Length == 0)
         {
            throw new ArgumentException(string.Format(
               "Argument is not valid. ['{0}' must not be empty]", "_baData"));
         }

         return CreateFromStream(new MemoryStream(_baData));
      }
      #endregion Public methods


      #region Private methods

      /// <summary>
      /// Create a new object from the given stream.
      /// </summary>
      /// <param name="_memoryStream"></param>
      /// <returns></returns>
      static private IUpdateContainerData CreateFromStream(MemoryStream _memoryStream)
      {
         IUpdateContainerData ucd = null;

         XmlTextReader xtr = null;
         try
         {
            XmlSerializer serializer =
                      new XmlSerializer(typeof(UpdateContainerData));
            xtr = new XmlTextReader(_memoryStream);
            // Without a resolver, no external entities or DTDs are fetched while parsing.
            xtr.XmlResolver = null;
            // Malformed XML surfaces as InvalidOperationException from the serializer, despite the
            // summary on CreateFromByteArray.
            ucd = (UpdateContainerData)serializer.Deserialize(xtr);
         }
         catch (Exception ex)
         {
            // Rethrowing this way resets the exception's stack trace to this point.
            throw ex;
         }
         finally
         {
            if (xtr != null)
            {
               xtr.Close();
            }
         }

         return ucd;
      }

      private MemoryStream WriteToStream()
      {
         XmlSerializer serializer = null;
         XmlTextWriter xtw = null;
         MemoryStream msRes = new MemoryStream();

         try
         {
            MemoryStream ms1 = new MemoryStream();
            serializer = new XmlSerializer(typeof(UpdateContainerData));
            xtw = new XmlTextWriter(ms1, Encoding.UTF8);
            XmlSerializerNamespaces xsn = new XmlSerializerNamespaces();
            // The schema-instance namespace is declared with the prefix sXSI on the root element.
            xsn.Add("sXSI", sNAME_SPACE_SCHEMA);
            xtw.Formatting = Formatting.Indented;
            serializer.Serialize(xtw, this, xsn);
            // The XmlTextWriter is not flushed until after this copy, so content still buffered in
            // the writer is not in msRes at this point.
            ms1.WriteTo(msRes);
            // The position is reset so that callers read from the start.
            msRes.Position = 0;
            xtw.Flush();
         }
         catch (Exception ex)
         {
            throw ex;
         }
         finally
         {
            if (xtw != null)
            {
               xtw.Close();
            }
         }

         return msRes;
      }

      /// <summary>
      /// Returns the reduced update file as byte array.
      /// </summary>
      /// <returns></returns>
      public byte[] WriteToByteArray()
      {
         // An empty result is returned rather than null when nothing was written.
         byte[] baRes = new byte[0];
         MemoryStream ms = WriteToStream();
         if ((ms != null) && (ms.Length > 0))
         {
            ms.Position = 0;
            baRes = ms.ToArray();
         }

         return baRes;
      }
      #endregion Private methods
   }
}
