/*
 * Byte-array hardware type list; Add and Remove return bool instead of void.
 */
using System.Collections.Generic;

namespace Dratalix.CS.ServiceApp
{
	public interface IHardwareTypes : IList<byte[]>
	{
		bool IsEmpty { get; }
		bool Add(byte[] _baHardwareType);
		bool Remove(byte[] _baHardwareType);
		bool Contains(byte[] _baHardwareType);
	}
}
