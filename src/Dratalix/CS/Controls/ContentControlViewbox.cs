/*
 * Declares an empty ContentControl subclass that adds no members or behaviour of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace Dratalix.CS.Controls
{
    public class ContentControlViewbox : ContentControl
    {
    }
}
