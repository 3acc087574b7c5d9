/*
 * Shows an element as a watermark adorner over a ComboBox, TextBox, Label or other ItemsControl
 * while it holds no content. Setting the attached property runs OnWatermarkChanged, which
 * subscribes to events that fit the control's type. Each handler checks ShouldShowWatermark and
 * then calls ShowWatermark or RemoveWatermark, which add or remove a WatermarkAdorner on the
 * control's AdornerLayer. Two weak tables hold shared state: one maps an item generator back to
 * its ItemsControl, the other marks controls whose LayoutUpdated handler is already attached. A
 * TextBox named PART_filterTextBox takes a separate path tied to an ancestor FilterControl's
 * opacity.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using BrariVan.Controls.Panels;
using GarlaTro.UI.Utility;

namespace BrariVan.Controls.Behaviors
{
    /// <summary>
    ///   Adds a watermark to controls that have no content.
    /// </summary>
    public static class WatermarkBehavior
    {
        /// <summary>
        ///   The watermark dependency property.
        /// </summary>
        public static readonly DependencyProperty WatermarkProperty = DependencyProperty.RegisterAttached("Watermark", typeof(UIElement),
            typeof(WatermarkBehavior), new FrameworkPropertyMetadata(null, OnWatermarkChanged));

        /// <summary>
        /// Keyed by the ItemContainerGenerator because ItemsChanged reports the generator, not the
        /// control, as its sender; weak keys let an entry go when its generator is collected.
        /// </summary>
        private static readonly ConditionalWeakTable<object, ItemsControl> ItemsControls =
            new ConditionalWeakTable<object, ItemsControl>();

        /// <summary>
        /// Controls that already have their LayoutUpdated handler attached.
        /// </summary>
        private static readonly ConditionalWeakTable<Control, object> LayoutHooked =
            new ConditionalWeakTable<Control, object>();

        /// <summary>
        ///   Gets the watermark.
        /// </summary>
        /// <param name = "d">The d.</param>
        /// <returns></returns>
        public static UIElement GetWatermark(UIElement d)
        {
            return (UIElement)d.GetValue(WatermarkProperty);
        }

        /// <summary>
        ///   Sets the watermark.
        /// </summary>
        /// <param name = "d">The d.</param>
        /// <param name = "value">The value.</param>
        public static void SetWatermark(UIElement d, object value)
        {
            d.SetValue(WatermarkProperty, value);
        }

        /// <summary>
        ///   Determines whether the watermark meets the criteria to be shown.
        /// </summary>
        /// <param name = "control">The control.</param>
        /// <returns></returns>
        private static bool ShouldShowWatermark(Control control)
        {
            // ComboBox is tested first because it is also an ItemsControl and would otherwise be
            // judged by its item count.
            if (control is ComboBox)
            {
                var comboBox = (ComboBox)control;
                if (comboBox.IsEditable)
                {
                    // An editable ComboBox needs both empty text and no selection; typing "ab"
                    // while SelectedIndex is -1 still hides the watermark.
                    return string.IsNullOrEmpty(comboBox.Text) && comboBox.SelectedIndex < 0;
                }
                return comboBox.SelectedIndex < 0;
            }
            var textBox = control as TextBox;
            if (textBox != null)
            {
                // Only an exactly empty string shows it; text of a single space hides it.
                return textBox.Text == string.Empty;
            }
            if (control is Label)
            {
                // Only string content equal to the empty string shows it: null or non-string
                // content gives null from the cast, which does not equal string.Empty, so the
                // result is false.
                return ((Label)control).Content as string == string.Empty;
            }
            // Any other control type returns false, so it never gets a watermark.
            return control is ItemsControl && ((ItemsControl)control).Items.Count == 0;
        }
        
        /// <summary>
        ///   Called when the value of the watermark property has changed.
        /// </summary>
        /// <param name = "dependencyObject">The dependency object.</param>
        /// <param name = "e">The <see cref = "System.Windows.DependencyPropertyChangedEventArgs" /> instance containing the event data.</param>
        private static void OnWatermarkChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs e)
        {
            var control = dependencyObject as Control;
            if (control == null) return;
            control.LostFocus += (s, arg) => UpdateControl(control);
            var comboBox = dependencyObject as ComboBox;
            if (comboBox != null)
            {
                comboBox.SelectionChanged += (s, arg) => UpdateControl(comboBox);
                // The text box inside an editable ComboBox raises a bubbling TextChanged event;
                // AddHandler on the ComboBox catches it without reaching into its template.
                comboBox.AddHandler(TextBoxBase.TextChangedEvent, new RoutedEventHandler((s, arg) => UpdateControl(comboBox)));
            }
            var textBox = dependencyObject as TextBox;
            if (textBox != null) {
                // This reads the newly set watermark. Its DataContext is bound to the text box's
                // DataContext so bindings inside the watermark resolve against the same data, even
                // though the adorner lives in the adorner layer.
                var applyOnFocusAdorner = GetWatermark(textBox) as FrameworkElement;
                if(applyOnFocusAdorner != null)
                {
                    var binding = new Binding("DataContext") { Source = textBox };
                    BindingOperations.SetBinding(applyOnFocusAdorner, FrameworkElement.DataContextProperty, binding);
                }
                if (textBox.Name != "PART_filterTextBox")
                    textBox.TextChanged += (s, arg) => UpdateControl(textBox);
                else {
                    FilterControl filter;
                    textBox.TryFindParent(out filter);
                    textBox.GotKeyboardFocus += ControlGotKeyboardFocus;
                    textBox.Loaded += (s, args) => UpdateControl(filter, textBox);
                    textBox.LostKeyboardFocus += (s, args) => UpdateControl(filter, textBox);
                    textBox.TextChanged += (s, args) => UpdateControl(filter, textBox);
                    // No opacity event exists, so a notifier watches Opacity on the filter and
                    // re-evaluates when the filter fades in or out.
                    var notifier = new DependencyPropertyChangeNotifier(filter, Control.OpacityProperty, false);
                    notifier.ValueChanged += (sender, args) => UpdateControl(filter, textBox);
                    // Returning here skips the Loaded and focus hooks below, so this text box is
                    // driven only by the filter-specific UpdateControl.
                    return;
                }
            }
            var label = dependencyObject as Label;
            if (label != null) {
                // Label raises no content-changed event, so a notifier watches ContentProperty
                // instead.
                var labelNotifier = new DependencyPropertyChangeNotifier(label, ContentControl.ContentProperty, false);
                labelNotifier.ValueChanged += (sender, args) => UpdateControl(label);
            }
            
            // Loaded is where the first watermark can appear, since an adorner layer exists only
            // once the control is in the visual tree.
            control.Loaded += ControlLoaded;
            if (dependencyObject is ComboBox || dependencyObject is TextBox)
            {
                control.GotKeyboardFocus += ControlGotKeyboardFocus;
                // Leaving focus reuses ControlLoaded, so an empty box shows its watermark again.
                // Gaining focus can only remove it.
                control.LostKeyboardFocus += ControlLoaded;
            }
            // ComboBox is left out because its watermark depends on selection and text, which the
            // handlers above already track.
            if (dependencyObject is ItemsControl && !(dependencyObject is ComboBox))
            {
                var itemscontrol = (ItemsControl)dependencyObject;
                itemscontrol.ItemContainerGenerator.ItemsChanged += ItemsChanged;
                // ConditionalWeakTable.Add throws on an existing key, which would happen when the
                // property is set a second time; removing first avoids that.
                ItemsControls.Remove(itemscontrol.ItemContainerGenerator);
                ItemsControls.Add(itemscontrol.ItemContainerGenerator, itemscontrol);
                var notifier = new DependencyPropertyChangeNotifier(control, ItemsControl.ItemsSourceProperty, false);
                notifier.ValueChanged += ItemsSourceChanged;
            }
        }

        private static void UpdateControl(Control control) {
            if (ShouldShowWatermark(control))
            {
                ShowWatermark(control);
            }
            else
            {
                RemoveWatermark(control);
            }
        }

        private static void UpdateControl(FilterControl control, TextBox textBox) {
            // The filter box needs empty text and a visible filter: with Text "" and Opacity 0.5
            // it shows; with Opacity 0 it is removed even when empty.
            if (textBox.Text == string.Empty && control.Opacity != 0.0)
            {
                ShowWatermark(textBox);
            }
            else
            {
                RemoveWatermark(textBox);
            }
        }

        private static void ControlGotKeyboardFocus(object sender, RoutedEventArgs e)
        {
            var control = (Control)sender;
            // Focus never adds a watermark, so an empty box keeps one already shown until text
            // arrives.
            if (!ShouldShowWatermark(control))
            {
                RemoveWatermark(control);
            }
        }

        private static void ControlLoaded(object sender, RoutedEventArgs e)
        {
            var control = (Control)sender;
            if (ShouldShowWatermark(control))
            {
                ShowWatermark(control);
                object hooked;
                // Loaded and LostKeyboardFocus both reach here repeatedly; the table ensures each
                // control gets only one LayoutUpdated handler.
                if (!LayoutHooked.TryGetValue(control, out hooked))
                {
                    // The stored value is unused; only the presence of the key matters.
                    LayoutHooked.Add(control, control);
                    control.LayoutUpdated += (sender1, args) => UpdateWatermarkLayout(control);
                }
            }
        }

        private static void ItemsSourceChanged(object sender, System.EventArgs e)
        {
            var control = (ItemsControl)sender;
            // When ItemsSource becomes null, the else branch shows the watermark without
            // consulting ShouldShowWatermark.
            if (control.ItemsSource != null)
            {
                if (ShouldShowWatermark(control))
                {
                    ShowWatermark(control);
                }
                else
                {
                    RemoveWatermark(control);
                }
            }
            else
            {
                ShowWatermark(control);
            }
        }

        private static void ItemsChanged(object sender, ItemsChangedEventArgs e)
        {
            ItemsControl itemsControl;
            // Generators not registered by OnWatermarkChanged are ignored.
            if (!ItemsControls.TryGetValue(sender, out itemsControl)) return;
            if (ShouldShowWatermark(itemsControl))
            {
                ShowWatermark(itemsControl);
            }
            else
            {
                RemoveWatermark(itemsControl);
            }
        }

        /// <summary>
        ///   Removes the watermark from the specified UIElement.
        /// </summary>
        /// <param name = "control">The control.</param>
        private static void RemoveWatermark(UIElement control)
        {
            // The layer is null outside the visual tree; then nothing is removed.
            var layer = AdornerLayer.GetAdornerLayer(control);
 
            // layer could be null if control is no longer in the visual tree
            if (layer != null)
            {
                var adorners = layer.GetAdorners(control);
                if (adorners == null)
                {
                    return;
                }
 
                // Remove all occurances
                foreach (var adorner in adorners.OfType<WatermarkAdorner>())
                {
                    // The adorner is hidden before removal so it stops drawing at once.
                    adorner.Visibility = Visibility.Hidden;
                    layer.Remove(adorner);
                }
            }
        }

        /// <summary>
        ///   Shows the watermark on the speciifed control.
        /// </summary>
        /// <param name = "control">The control.</param>
        private static void ShowWatermark(UIElement control)
        {
            // With no layer yet, nothing is added; a later Loaded or focus change retries.
            var layer = AdornerLayer.GetAdornerLayer(control);
            if (layer != null)
            {
                var adorners = layer.GetAdorners(control);
                // This check makes ShowWatermark idempotent, so repeated events never stack
                // duplicate adorners.
                if (adorners != null && adorners.OfType<WatermarkAdorner>().Any())
                {
                    return;
                }
                var watermark = GetWatermark(control);
                // Clipping keeps a watermark larger than the control from drawing outside its
                // bounds.
                layer.Add(new WatermarkAdorner(control, watermark)
                {
                    ClipToBounds = true,
                    IsClipEnabled = true
                });
            }
        }

        private static void UpdateWatermarkLayout(UIElement control)
        {
            // This runs on every LayoutUpdated of a control that once showed a watermark; the null
            // and empty checks make it a no-op when no adorner is present.
            var layer = AdornerLayer.GetAdornerLayer(control);
            if (layer != null)
            {
                var adorners = layer.GetAdorners(control);
                if (adorners == null)
                {
                    return;
                }

                foreach (var adorner in adorners.OfType<WatermarkAdorner>())
                {
                    // Refreshing each adorner keeps it aligned with the control after the
                    // control's size or position changes.
                    adorner.UpdateLayout();
                }
            }
        }

    }
}
