/*
 * Typed settings for tolerant download, cloud update URL and proxy; they can be written to an
 * XmlDocument for global or user scope and copied from another instance.
 */
using System.Xml;

namespace Dratalix.CS.ServiceApp
{
	public interface IConfigParameters
	{
		CSParameterBool TolerantDeviceDownload { get; set; }
		CSParameterString CloudUpdateUrl { get; set; }
		CSParameterBool UseProxy { get; set; }
		CSParameterString ProxyHost { get; set; }
		CSParameterLong ProxyPort { get; set; }
		XmlDocument CreateXmlDocumentFromConfig(EnumConfigType _eConfigType);
		void CopyParameterValuesFromConfigParameters(IConfigParameters _configParameters);
	}
}
