/*
 * Describes a tree view node: image and text, plus optional extra text and an optional Viewbox
 * with a flag for rotating it.
 */
using System.Windows.Controls;
using System.Windows.Media;

namespace Dratalix.CS.Controls
{
 /// <summary>
 /// The <see cref="ICustomTreeViewItemObject"/>.
 /// </summary>
	public interface ICustomTreeViewItemObject
	{
		ImageSource NodeImage { get; set; }
		string NodeText { get; set; }

		string OptionalText { get; set; }
		Viewbox OptionalViewbox { get; set; }
		bool OptionalViewboxDoRotate { get; set; }
	}
}
