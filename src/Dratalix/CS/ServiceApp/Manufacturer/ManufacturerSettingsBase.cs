/*
 * Supplies a default set of three supported manufacturer codes; the property returns this
 * instance's own field set, so derived classes override it.
 */
using System.Collections.Generic;

namespace Dratalix.CS.ServiceApp.Manufacturer
{
  public class ManufacturerSettingsBase
    : IManufacturerSettings
  {
    public virtual HashSet<ushort> SupportedManufacturers => hsSUPPORTED_MANAUFACTURERS;
    readonly HashSet<ushort> hsSUPPORTED_MANAUFACTURERS = new HashSet<ushort> { 8, 4, 10 };
  }
}
