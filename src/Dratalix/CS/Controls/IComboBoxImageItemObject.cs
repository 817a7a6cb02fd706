/*
 * Describes a combo box item: text, a normal image and a selected-state image.
 */
using System.Windows.Media;

namespace Dratalix.CS.Controls
{
 /// <summary>
 /// The <see cref="IComboBoxImageItemObject"/>.
 /// </summary>
	public interface IComboBoxImageItemObject
	{
		ImageSource ImageSelected { get; set; }
		ImageSource Image { get; set; }
		string Text { get; set; }
	}
}
