/*
 * Read-only plain default values for the same five configuration settings.
 */
namespace Dratalix.CS.ServiceApp
{
	public interface IConfigParametersDefaults
	{
		bool TolerantDeviceDownload { get; }
		string CloudUpdateUrl { get; }
		bool UseProxy { get; }
		string ProxyHost { get; }
		long ProxyPort { get; }
	}
}
