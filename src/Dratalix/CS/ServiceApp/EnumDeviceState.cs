/*
 * Device state flags stored in a ushort; values combine, and dsInProgress occupies the top bit.
 */
using System;

namespace Dratalix.CS.ServiceApp
{
	[Flags]
	public enum EnumDeviceState : ushort
	{
		dsUnknown = 1,
		dsNoUpdate = 2,
		dsOpenUpdate = 4,
		dsUpdate = 8,
		dsUpdateSecure = 16,
		dsUpgrade = 32,
		dsError = 64,
		dsNewerFirmware = 128,
		dsInProgress = 32768
	}
}
