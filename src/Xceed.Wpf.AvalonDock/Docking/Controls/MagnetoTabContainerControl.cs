/*
 * Turns an IDockingAreaRoot model into visual content by asking the model to create a UI element
 * and passing this control in. The model may be set before or after initialization. OnInitialized
 * builds from whatever model is present then, and later changes rebuild or clear Content. The
 * style and splitter properties are not read by this class; they travel with the control instance
 * that is handed to the model.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.AvalonDock.Controls;
using Xceed.Wpf.AvalonDock.Layout;

namespace Xceed.Wpf.AvalonDock.Docking.Controls
{
    public sealed class MagnetoTabContainerControl : ContentControl, IStyleDictionary
    {
        /// <summary>
        /// Makes default style lookup use this type as its key, so a theme style keyed on
        /// MagnetoTabContainerControl applies.
        /// </summary>
        static MagnetoTabContainerControl()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(MagnetoTabContainerControl),
                new FrameworkPropertyMetadata(typeof(MagnetoTabContainerControl)));
        }

        /// <summary>
        /// Null by default, so no pane style is supplied unless one is set.
        /// </summary>
        public static readonly DependencyProperty AnchorablePaneControlStyleProperty =
            DependencyProperty.Register(
                nameof(AnchorablePaneControlStyle),
                typeof(Style),
                typeof(MagnetoTabContainerControl),
                new PropertyMetadata((Style)null));

        public Style AnchorablePaneControlStyle
        {
            get { return (Style)GetValue(AnchorablePaneControlStyleProperty); }
            set { SetValue(AnchorablePaneControlStyleProperty, value); }
        }

        /// <summary>
        /// Both splitter sizes default to 4.
        /// </summary>
        public static readonly DependencyProperty GridSplitterHeightProperty =
            DependencyProperty.Register(
                nameof(GridSplitterHeight),
                typeof(double),
                typeof(MagnetoTabContainerControl),
                new FrameworkPropertyMetadata(4D));

        public double GridSplitterHeight
        {
            get { return (double)GetValue(GridSplitterHeightProperty); }
            set { SetValue(GridSplitterHeightProperty, value); }
        }

        public static readonly DependencyProperty GridSplitterWidthProperty =
            DependencyProperty.Register(
                nameof(GridSplitterWidth),
                typeof(double),
                typeof(MagnetoTabContainerControl),
                new FrameworkPropertyMetadata(4D));

        public double GridSplitterWidth
        {
            get { return (double)GetValue(GridSplitterWidthProperty); }
            set { SetValue(GridSplitterWidthProperty, value); }
        }

        /// <summary>
        /// Every change goes through OnModelChanged, including changes made before initialization,
        /// which are ignored there.
        /// </summary>
        public static readonly DependencyProperty ModelProperty =
            DependencyProperty.Register(
                nameof(Model),
                typeof(IDockingAreaRoot),
                typeof(MagnetoTabContainerControl),
                new PropertyMetadata(null, OnModelChanged));

        public IDockingAreaRoot Model
        {
            get => (IDockingAreaRoot)GetValue(ModelProperty);
            set => SetValue(ModelProperty, value);
        }

        /// <summary>
        /// Content is built before the base call raises Initialized, so handlers of that event
        /// already see it.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            var model = Model;
            if (model != null)
            {
                CreateContent(model);
            }

            base.OnInitialized(e);
        }

        /// <summary>
        /// The metadata callback must be static, so it forwards the new value to the instance. The
        /// cast of d holds because the property is registered only on this type.
        /// </summary>
        private static void OnModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) => ((MagnetoTabContainerControl)d).OnModelChanged((IDockingAreaRoot)e.NewValue);

        private void OnModelChanged(IDockingAreaRoot model)
        {
            // Changes before initialization are ignored here, since OnInitialized builds from the
            // model present then; a null model after initialization clears the content.
            if (IsInitialized)
            {
                if (model != null)
                {
                    CreateContent(model);
                }
                else
                {
                    Content = null;
                }
            }
        }

        /// <summary>
        /// Each call builds a fresh element and replaces whatever Content held before.
        /// </summary>
        private void CreateContent(IDockingAreaRoot model)
        {
            Content = model.CreateUiElementForModel(this);
        }
    }
}
