/*
 * Declares name-keyed reading and writing of XmlDocument objects. Reads return the document
 * through an out parameter, and writes overwrite by default.
 */
using System.Xml;

namespace Dratalix.CS.ServiceApp.Data.Persister
{
	/// <summary>
	/// IXmlPersister
	/// </summary>
	public interface IXmlPersister
	{
		#region Functions

		void				ReadXmlDocument( string _sName, out XmlDocument _xmlDoc );
		void				WriteXmlDocument( string _sName, XmlDocument _xmlDoc, bool _fOverrideIfExists = true );

		#endregion
	}
}
