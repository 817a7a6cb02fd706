/*
 * Replaces the base class's three-code set with one holding a single manufacturer code, via the
 * overridden property.
 */
using System.Collections.Generic;

namespace Dratalix.CS.ServiceApp.Manufacturer
{
  public class ManufacturerSettings
    : ManufacturerSettingsBase
  {
    public override HashSet<ushort> SupportedManufacturers => hsSUPPORTED_MANUFACTURERS;
    readonly HashSet<ushort> hsSUPPORTED_MANUFACTURERS = new HashSet<ushort> { 539 };
  }
}
