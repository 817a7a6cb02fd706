/*
 * Context from ETS: app id, configuration, presentation and product cultures with their LCIDs,
 * resources, and the current two-letter language.
 */
using DranoTra.Ets.Common.Resources;
using System.Globalization;

namespace Dratalix.CS.ServiceApp
{
	public interface IEtsInfo
	{
		string AppId { get; }
		IConfigParameters ConfigParameters { get; set; }
		CultureInfo PresentationCulture { get; }
		int EtsPresentationLCID { get; }
		CultureInfo ProductCulture { get; }
		int EtsProductLCID { get; }
		IEtsResources EtsResources { get; }
		string GetActualTwoLetterISOLanguageName();
	}
}
