/*
 * Declares two attached properties, BaseColor and ProgressBarStyle, with static accessors. It also
 * declares ComponentResourceKey values through which code and XAML look up shared progress bar,
 * loading mask and busy indicator resources. Every key is scoped to CommonWaitIndicator, and a
 * lookup only finds a dictionary entry whose key has the same type and string.
 */
using System.Windows;
using System.Windows.Media;

namespace BrariVan.Controls.StyleDictionaries
{
    public static class CommonWaitIndicator
    {
        /// <summary>
        /// Registered with type Color and a default(Color) value; the accessors below read and
        /// write Color.
        /// </summary>
        public static readonly DependencyProperty BaseColorProperty = DependencyProperty.RegisterAttached("BaseColor",
            typeof (Color), typeof (CommonWaitIndicator), new PropertyMetadata(default(Color)));

        /// <summary>
        /// The accessors accept only UIElement, so a null element fails at the SetValue call.
        /// </summary>
        public static void SetBaseColor(UIElement element, Color value)
        {
            element.SetValue(BaseColorProperty, value);
        }

        /// <summary>
        /// Defaults to null, so GetProgressBarStyle returns null until a style is set on that
        /// element.
        /// </summary>
        public static readonly DependencyProperty ProgressBarStyleProperty =
            DependencyProperty.RegisterAttached("ProgressBarStyle", typeof (Style), typeof (CommonWaitIndicator),
                new PropertyMetadata(null));

        public static void SetProgressBarStyle(UIElement element, Style value)
        {
            element.SetValue(ProgressBarStyleProperty, value);
        }

        public static Style GetProgressBarStyle(UIElement element)
        {
            return (Style) element.GetValue(ProgressBarStyleProperty);
        }

        /// <summary>
        /// Unboxes to Color; with no value set, this returns default(Color), which has all
        /// channels, alpha included, at zero.
        /// </summary>
        public static Color GetBaseColor(UIElement element)
        {
            return (Color) element.GetValue(BaseColorProperty);
        }

        public static readonly ResourceKey BaseProgressBarKey = new ComponentResourceKey(typeof(CommonWaitIndicator),"baseProgressBar");
        /// <summary>
        /// Matching goes by the string, which here is baseFixedProgressBar rather than the field's
        /// name, so a dictionary entry must use that string.
        /// </summary>
        public static readonly ResourceKey BaseFiniteProgressBarKey = new ComponentResourceKey(typeof(CommonWaitIndicator),"baseFixedProgressBar");
        public static readonly ResourceKey BusyProgressBarKey = new ComponentResourceKey(typeof(CommonWaitIndicator),"busyProgressBar");
        public static readonly ResourceKey SmallProgressBarKey = new ComponentResourceKey(typeof(CommonWaitIndicator),"SmallProgressBar");
        public static readonly ResourceKey SmallFiniteProgressBarKey = new ComponentResourceKey(typeof(CommonWaitIndicator),"SmallFiniteProgressBar");
        public static readonly ResourceKey MediumProgressBarKey = new ComponentResourceKey(typeof(CommonWaitIndicator),"MediumProgressBar");
        public static readonly ResourceKey MediumFiniteProgressBarKey = new ComponentResourceKey(typeof(CommonWaitIndicator),"MediumFiniteProgressBar");
        public static readonly ResourceKey BigProgressBarKey = new ComponentResourceKey(typeof(CommonWaitIndicator),"BigProgressBar");
        public static readonly ResourceKey BigFiniteProgressBarKey = new ComponentResourceKey(typeof(CommonWaitIndicator),"BigFiniteProgressBar");

        /// <summary>
        /// Key for the loading mask style, kept with the indicator keys so they share one owning
        /// type.
        /// </summary>
        public static readonly ResourceKey LoadingMaskStyleKey = new ComponentResourceKey(typeof(CommonWaitIndicator),"LoadingMask");

        /// <summary>
        /// The busy indicator keys differ only by string, so each needs its own entry in the
        /// dictionary.
        /// </summary>
        public static readonly ResourceKey BusyIndicatorKey = new ComponentResourceKey(typeof(CommonWaitIndicator),"busyIndicator");
        public static readonly ResourceKey FullScreenBusyIndicatorKey = new ComponentResourceKey(typeof(CommonWaitIndicator),"fullScreenBusyIndicator");
        public static readonly ResourceKey PopupBusyIndicatorKey = new ComponentResourceKey(typeof(CommonWaitIndicator),"PopupBusyIndicator");
        public static readonly ResourceKey BlackoutIndicatorKey = new ComponentResourceKey(typeof(CommonWaitIndicator),"BlackoutIndicator");
    }
}
