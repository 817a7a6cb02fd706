/*
 * Defines an attached Boolean property named IsResizable that defaults to true, with static
 * accessors for writing and reading it on any UIElement. The accessors only store and return the
 * value.
 */
using System;
using System.Windows;

namespace Dratalix.CS.Controls
{
    public class GridViewColumnHeaderResize : DependencyObject
    {
        public const string sPROPERTY_NAME_ITEM_IS_RESIZABLE = "IsResizable";

        /// <summary>
        /// The property is registered as attached, so it can be set on elements of any type; with
        /// FrameworkPropertyMetadata(true), an element that never had it set reports true.
        /// </summary>
        private static readonly DependencyProperty IsResizableProperty = DependencyProperty.RegisterAttached(sPROPERTY_NAME_ITEM_IS_RESIZABLE, typeof(bool), typeof(GridViewColumnHeaderResize), new FrameworkPropertyMetadata(true));

        public static void SetIsResizable(UIElement _element, Boolean _value)
        {
            _element.SetValue(IsResizableProperty, _value);
        }

        public static Boolean GetIsResizable(UIElement _element)
        {
            return (Boolean)_element.GetValue(IsResizableProperty);
        }
    }
}
