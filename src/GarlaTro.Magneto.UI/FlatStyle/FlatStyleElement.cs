/*
 * Declares two attached dependency properties of type Style, each defaulting to null, with static
 * accessors that let any UIElement carry one style for its outline and a separate one for its
 * focused outline. The class only stores the values; neither property is read or switched between
 * in this class.
 */
using System.Windows;

namespace GarlaTro.Magneto.UI.FlatStyle
{
    public class FlatStyleElement
    {
        /// <summary>
        /// Registered with FlatStyleElement as owner, so markup sets it as
        /// FlatStyleElement.OutlineStyle; the null default means no style applies until one is set.
        /// </summary>
        public static readonly DependencyProperty OutlineStyleProperty =
            DependencyProperty.RegisterAttached("OutlineStyle", typeof(Style), typeof(FlatStyleElement),
                new PropertyMetadata(null));

        public static void SetOutlineStyle(UIElement element, Style value)
        {
            element.SetValue(OutlineStyleProperty, value);
        }

        public static Style GetOutlineStyle(UIElement element)
        {
            return (Style)element.GetValue(OutlineStyleProperty);
        }

        /// <summary>
        /// Same pattern as OutlineStyleProperty, kept as a separate value so the focused look can
        /// differ from the normal outline.
        /// </summary>
        public static readonly DependencyProperty FocusedOutlineStyleProperty =
            DependencyProperty.RegisterAttached("FocusedOutlineStyle", typeof(Style), typeof(FlatStyleElement),
                new PropertyMetadata(null));

        public static void SetFocusedOutlineStyle(UIElement element, Style value)
        {
            element.SetValue(FocusedOutlineStyleProperty, value);
        }

        public static Style GetFocusedOutlineStyle(UIElement element)
        {
            return (Style)element.GetValue(FocusedOutlineStyleProperty);
        }
    }
}
