/*
 * Lists known manufacturer IDs as enum values with a ushort base and declares settings that expose
 * the set of supported manufacturer IDs. The HashSet<ushort> shares the enum's underlying type, so
 * members cast to set values without loss.
 */
using System.Collections.Generic;

namespace Dratalix.CS.ServiceApp.Manufacturer
{
	#region Enums

	/// <summary>
	/// Members have explicit numeric IDs rather than ordinals, so reordering them changes nothing,
	/// while editing a number changes the ID it maps to.
	/// </summary>
	public enum EnumManufacturer : ushort
	{
		ABB          = 0x0002,
		Jung         = 0x0004,
		Berker       = 0x0006,
		BJE          = 0x0007,
		Gira         = 0x0008,
		Hager        = 0x0009,
		Dratalix        = 0x000A,
		Feller       = 0x001E,
		Glamox       = 0x001F,
		Schneider    = 0x0064,
		PanasonicV   = 0x008B,
		Steinel      = 0x008E,
		Blumotix	 = 0x00A0,
		Elsner       = 0x00C9,
		Hoermann     = 0x0201,
		Zenvidex     = 0x021B,
		Siegenia     = 0x02A8,
		PanasonicLS  = 0x02C3,
		Casambi      = 0x0346,
	}

	#endregion

	#region Interfaces

	/// <summary>
	/// Interface IManufacturerSettings
	/// </summary>
	public interface IManufacturerSettings
	{
		#region Properties

		HashSet<ushort> SupportedManufacturers { get; }

		#endregion
	}

	#endregion
}
