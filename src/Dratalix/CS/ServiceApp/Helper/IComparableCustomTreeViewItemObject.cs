/*
 * Declares a comparable tree view item object that also exposes the IComparable value it is
 * compared by.
 */
using Dratalix.CS.Controls;
using System;

namespace Dratalix.CS.ServiceApp.Helper
{
	public interface IComparableCustomTreeViewItemObject  : ICustomTreeViewItemObject, IComparable
	{
		IComparable ObjectToCompare { get; }
	}
}
