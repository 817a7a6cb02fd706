/*
 * Project-level settings, the last cloud update time as a long and the transmission speed, that
 * raise ParameterChanged and can be written to XML.
 */
using System.ComponentModel;
using System.Xml;

namespace Dratalix.CS.ServiceApp
{
	public interface IProjectConfigParameters
	{
		event PropertyChangedEventHandler ParameterChanged;
		CSParameterLong DateTimeOfLastCloudUpdate { get; set; }
		CSParameterDouble KnxTransmissionSpeed { get; set; }
		XmlDocument CreateXmlDocumentFromConfig();
	}
}
