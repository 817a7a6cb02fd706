/*
 * List of ushort manufacturer ids; Add and Remove return bool, and IsEmpty is offered.
 */
using System.Collections.Generic;

namespace Dratalix.CS.ServiceApp
{
	public interface IManufacturerIds : IList<ushort>
	{
		bool IsEmpty { get; }

		bool Add(ushort _wManufacturerId);
		bool Remove(ushort _wManufacturerId);
		bool Contains(ushort _wManufacturerId);
	}
}
