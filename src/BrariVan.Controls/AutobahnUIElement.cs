/*
 * Declares attached properties that templates and styles can read to vary an element's look:
 * brushes named for mouse-over, focus and error states; styles for chrome in several states and
 * for embedded toggle buttons, buttons and text boxes; a corner radius; and content with its
 * template and template selector. Every property here is stored without a change callback. Getters
 * cast the stored value back and setters write it, so any visible effect comes from XAML that
 * binds to or triggers on these values.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BrariVan.Controls
{
    public class AutobahnUIElement
    {
        #region MouseOverBackgroundBrush

        /// <summary>
        /// Null by default, so an element that never sets it reads back no brush rather than a
        /// fallback.
        /// </summary>
        public static readonly DependencyProperty MouseOverBackgroundBrushProperty = DependencyProperty.RegisterAttached("MouseOverBackgroundBrush", typeof(Brush), typeof(AutobahnUIElement), new PropertyMetadata(null));

        /// <summary>
        /// These accessors take UIElement, so XAML can attach this only to UIElement-derived
        /// elements, unlike CornerRadius further down, which accepts any DependencyObject.
        /// </summary>
        public static void SetMouseOverBackgroundBrush(UIElement element, Brush value)
        {
            // SetValue stores a local value, which outranks style setters, so a brush set here
            // wins over one set by a style.
            element.SetValue(MouseOverBackgroundBrushProperty, value);
        }

        public static Brush GetMouseOverBackgroundBrush(UIElement element)
        {
            // The registered type is Brush, so SetValue rejects anything else and this cast only
            // ever sees a Brush or null.
            return (Brush)element.GetValue(MouseOverBackgroundBrushProperty);
        }

        #endregion

        #region MouseOverBorderBrush

        /// <summary>
        /// Border brushes are kept apart from background brushes, so a template can pick each
        /// independently; neither falls back to the other when unset.
        /// </summary>
        public static readonly DependencyProperty MouseOverBorderBrushProperty = DependencyProperty.RegisterAttached("MouseOverBorderBrush", typeof(Brush), typeof(AutobahnUIElement), new PropertyMetadata(null));

        public static void SetMouseOverBorderBrush(UIElement element, Brush value)
        {
            element.SetValue(MouseOverBorderBrushProperty, value);
        }

        public static Brush GetMouseOverBorderBrush(UIElement element)
        {
            return (Brush)element.GetValue(MouseOverBorderBrushProperty);
        }

        #endregion

        #region FocusBackgroundBrush

        /// <summary>
        /// The focus brushes are passive values; nothing here tracks keyboard focus, so a trigger
        /// or binding has to read them.
        /// </summary>
        public static readonly DependencyProperty FocusBackgroundBrushProperty = DependencyProperty.RegisterAttached("FocusBackgroundBrush", typeof(Brush), typeof(AutobahnUIElement), new PropertyMetadata(null));

        public static void SetFocusBackgroundBrush(UIElement element, Brush value)
        {
            element.SetValue(FocusBackgroundBrushProperty, value);
        }

        public static Brush GetFocusBackgroundBrush(UIElement element)
        {
            return (Brush)element.GetValue(FocusBackgroundBrushProperty);
        }

        #endregion

        #region FocusBorderBrush

        public static readonly DependencyProperty FocusBorderBrushProperty = DependencyProperty.RegisterAttached("FocusBorderBrush", typeof(Brush), typeof(AutobahnUIElement), new PropertyMetadata(null));

        public static void SetFocusBorderBrush(UIElement element, Brush value)
        {
            element.SetValue(FocusBorderBrushProperty, value);
        }

        public static Brush GetFocusBorderBrush(UIElement element)
        {
            return (Brush)element.GetValue(FocusBorderBrushProperty);
        }

        #endregion

        #region ErrorBackgroundBrush

        /// <summary>
        /// The error brushes likewise do not watch validation state; they take effect only where
        /// XAML chooses them.
        /// </summary>
        public static readonly DependencyProperty ErrorBackgroundBrushProperty = DependencyProperty.RegisterAttached("ErrorBackgroundBrush", typeof(Brush), typeof(AutobahnUIElement), new PropertyMetadata(null));

        public static void SetErrorBackgroundBrush(UIElement element, Brush value)
        {
            element.SetValue(ErrorBackgroundBrushProperty, value);
        }

        public static Brush GetErrorBackgroundBrush(UIElement element)
        {
            return (Brush)element.GetValue(ErrorBackgroundBrushProperty);
        }

        #endregion

        #region ErrorBorderBrush

        public static readonly DependencyProperty ErrorBorderBrushProperty = DependencyProperty.RegisterAttached("ErrorBorderBrush", typeof(Brush), typeof(AutobahnUIElement), new PropertyMetadata(null));

        public static void SetErrorBorderBrush(UIElement element, Brush value)
        {
            element.SetValue(ErrorBorderBrushProperty, value);
        }

        public static Brush GetErrorBorderBrush(UIElement element)
        {
            return (Brush)element.GetValue(ErrorBorderBrushProperty);
        }

        #endregion

        #region ChromeStyle

        /// <summary>
        /// Chrome style slots hold only Style objects, because the registration type makes SetValue
        /// reject other values; unset slots read back as null.
        /// </summary>
        public static readonly DependencyProperty ChromeStyleProperty = DependencyProperty.RegisterAttached("ChromeStyle", typeof(Style), typeof(AutobahnUIElement), new PropertyMetadata(null));

        public static void SetChromeStyle(UIElement element, Style value)
        {
            element.SetValue(ChromeStyleProperty, value);
        }

        public static Style GetChromeStyle(UIElement element)
        {
            return (Style)element.GetValue(ChromeStyleProperty);
        }

        #endregion

        #region MouseOverChromeStyle

        /// <summary>
        /// The mouse-over, focus, error and selected chrome styles are independent values; setting
        /// one never changes ChromeStyle or any of the others.
        /// </summary>
        public static readonly DependencyProperty MouseOverChromeStyleProperty = DependencyProperty.RegisterAttached("MouseOverChromeStyle", typeof(Style), typeof(AutobahnUIElement), new PropertyMetadata(null));

        public static void SetMouseOverChromeStyle(UIElement element, Style value)
        {
            element.SetValue(MouseOverChromeStyleProperty, value);
        }

        public static Style GetMouseOverChromeStyle(UIElement element)
        {
            return (Style)element.GetValue(MouseOverChromeStyleProperty);
        }

        #endregion

        #region FocusChromeStyle

        public static readonly DependencyProperty FocusChromeStyleProperty = DependencyProperty.RegisterAttached("FocusChromeStyle", typeof(Style), typeof(AutobahnUIElement), new PropertyMetadata(null));

        public static void SetFocusChromeStyle(UIElement element, Style value)
        {
            element.SetValue(FocusChromeStyleProperty, value);
        }

        public static Style GetFocusChromeStyle(UIElement element)
        {
            return (Style)element.GetValue(FocusChromeStyleProperty);
        }

        #endregion

        #region ErrorChromeStyle

        public static readonly DependencyProperty ErrorChromeStyleProperty = DependencyProperty.RegisterAttached("ErrorChromeStyle", typeof(Style), typeof(AutobahnUIElement), new PropertyMetadata(null));

        public static void SetErrorChromeStyle(UIElement element, Style value)
        {
            element.SetValue(ErrorChromeStyleProperty, value);
        }

        public static Style GetErrorChromeStyle(UIElement element)
        {
            return (Style)element.GetValue(ErrorChromeStyleProperty);
        }

        #endregion

        #region SelectedChromeStyle

        public static readonly DependencyProperty SelectedChromeStyleProperty = DependencyProperty.RegisterAttached("SelectedChromeStyle", typeof(Style), typeof(AutobahnUIElement), new PropertyMetadata(null));

        public static void SetSelectedChromeStyle(UIElement element, Style value)
        {
            element.SetValue(SelectedChromeStyleProperty, value);
        }

        public static Style GetSelectedChromeStyle(UIElement element)
        {
            return (Style)element.GetValue(SelectedChromeStyleProperty);
        }

        #endregion

        #region CornerRadius

        /// <summary>
        /// Unlike the other properties here, this one inherits: a value set on a container flows to
        /// every descendant that does not set its own, and a change triggers a re-render. Its
        /// default is zero on every corner. It is a separate property from ContentPanel's
        /// CornerRadius despite the shared name, so setting one does not affect the other.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.RegisterAttached("CornerRadius", typeof(CornerRadius), typeof(AutobahnUIElement), new FrameworkPropertyMetadata(default(CornerRadius), FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// Takes DependencyObject rather than UIElement, so it can be set on any dependency object,
        /// not only on UI elements.
        /// </summary>
        public static CornerRadius GetCornerRadius(DependencyObject obj)
        {
            // Unboxes the struct; because a default value is always present, this returns the zero
            // radius rather than failing when the property is unset.
            return (CornerRadius)obj.GetValue(CornerRadiusProperty);
        }

        public static void SetCornerRadius(DependencyObject obj, CornerRadius value)
        {
            obj.SetValue(CornerRadiusProperty, value);
        }

        #endregion

        #region ToggleButtonStyle

        /// <summary>
        /// The toggle button, button and text box styles are stored Style values with null
        /// defaults, independent of the chrome styles above.
        /// </summary>
        public static readonly DependencyProperty ToggleButtonStyleProperty = DependencyProperty.RegisterAttached("ToggleButtonStyle", typeof(Style), typeof(AutobahnUIElement), new PropertyMetadata(null));

        public static void SetToggleButtonStyle(UIElement element, Style value)
        {
            element.SetValue(ToggleButtonStyleProperty, value);
        }

        public static Style GetToggleButtonStyle(UIElement element)
        {
            return (Style)element.GetValue(ToggleButtonStyleProperty);
        }

        #endregion

        #region ButtonStyle

        public static readonly DependencyProperty ButtonStyleProperty = DependencyProperty.RegisterAttached("ButtonStyle", typeof(Style), typeof(AutobahnUIElement), new PropertyMetadata(null));

        public static void SetButtonStyle(UIElement element, Style value)
        {
            element.SetValue(ButtonStyleProperty, value);
        }

        public static Style GetButtonStyle(UIElement element)
        {
            return (Style)element.GetValue(ButtonStyleProperty);
        }

        #endregion

        #region TextBoxStyle

        public static readonly DependencyProperty TextBoxStyleProperty = DependencyProperty.RegisterAttached("TextBoxStyle", typeof(Style), typeof(AutobahnUIElement), new PropertyMetadata(null));

        public static void SetTextBoxStyle(UIElement element, Style value)
        {
            element.SetValue(TextBoxStyleProperty, value);
        }

        public static Style GetTextBoxStyle(UIElement element)
        {
            return (Style)element.GetValue(TextBoxStyleProperty);

        }
        #endregion

        #region Content

        /// <summary>
        /// Typed as object, so any value is accepted, including null, which is also the default;
        /// the getter therefore returns it without a cast.
        /// </summary>
        public static readonly DependencyProperty ContentProperty = DependencyProperty.RegisterAttached("Content", typeof(object), typeof(AutobahnUIElement), new PropertyMetadata(null));

        public static void SetContent(UIElement element, object value)
        {
            element.SetValue(ContentProperty, value);
        }

        public static object GetContent(UIElement element)
        {
            return element.GetValue(ContentProperty);
        }

        #endregion

        #region ContentTemplateSelector

        /// <summary>
        /// The selector and the template below are stored separately; this class does not choose
        /// between them when both are set.
        /// </summary>
        public static readonly DependencyProperty ContentTemplateSelectorProperty = DependencyProperty.RegisterAttached("ContentTemplateSelector", typeof(DataTemplateSelector), typeof(AutobahnUIElement), new PropertyMetadata(null));

        public static void SetContentTemplateSelector(UIElement element, DataTemplateSelector value)
        {
            element.SetValue(ContentTemplateSelectorProperty, value);
        }

        public static DataTemplateSelector GetContentTemplateSelector(UIElement element)
        {
            return (DataTemplateSelector)element.GetValue(ContentTemplateSelectorProperty);
        }

        #endregion

        #region ContentTemplate

        public static readonly DependencyProperty ContentTemplateProperty = DependencyProperty.RegisterAttached("ContentTemplate", typeof(DataTemplate), typeof(AutobahnUIElement), new PropertyMetadata(null));

        public static void SetContentTemplate(UIElement element, DataTemplate value)
        {
            element.SetValue(ContentTemplateProperty, value);
        }

        public static DataTemplate GetContentTemplate(UIElement element)
        {
            return (DataTemplate)element.GetValue(ContentTemplateProperty);
        }

        #endregion
    }
}
