namespace BrariVan.Controls.GridBox
{
    using System.ComponentModel;
    using System.IO;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Input;
    using BrariVan.Common;
    using BrariVan.Controls.GridBox.Evaluators;

    /// <summary>
    /// Base for column filters; subclasses implement Match and Clear and keep IsEmpty and
    /// WatermarkText current through the protected setters.
    /// </summary>
    public abstract class BindableFilter
        : FrameworkElement,
        IFilter,
        INotifyPropertyChanged
    {
        /// <summary>
        /// Inherits lets the value flow down the element tree; the constructor also binds it to the
        /// owner column's evaluator.
        /// </summary>
        public static readonly DependencyProperty ValueEvaluatorProperty = GridBoxColumn.ValueEvaluatorProperty.AddOwner(
                typeof(BindableFilter),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        public static readonly DependencyProperty ColumnKeyProperty = GridBoxColumn.ColumnKeyProperty.AddOwner(
                typeof(BindableFilter),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        public static readonly DependencyProperty IsEmptyProperty;

        public static readonly DependencyProperty WatermarkTextProperty;

        public static readonly DependencyProperty OnFilterChangedCommandProperty = DependencyProperty.Register(
                nameof(OnFilterChangedCommand),
                typeof(ICommand),
                typeof(BindableFilter),
                new PropertyMetadata(null));

        public static readonly DependencyProperty ApplyFilterCommandProperty;

        protected static readonly DependencyPropertyKey IsEmptyPropertyKey;
        protected static readonly DependencyPropertyKey WatermarkTextPropertyKey;

        private static readonly DependencyPropertyKey ApplyFilterCommandPropertyKey;

        /// <summary>
        /// Static field initializers run before this body, so the inline-registered properties
        /// already exist; the keys must be registered before their DependencyProperty fields are
        /// read at the end.
        /// </summary>
        static BindableFilter()
        {
            // Registered with nameof, so the name passed to PropertyChanged matches the CLR
            // property name.
            IsEmptyPropertyKey = DependencyProperty.RegisterReadOnly(
                nameof(IsEmpty),
                typeof(bool),
                typeof(BindableFilter),
                new PropertyMetadata(true, RaiseMyPropertyChanged));

            WatermarkTextPropertyKey = DependencyProperty.RegisterReadOnly(
                nameof(WatermarkText),
                typeof(string),
                typeof(BindableFilter),
                new PropertyMetadata(string.Empty, RaiseMyPropertyChanged));

            ApplyFilterCommandPropertyKey = DependencyProperty.RegisterReadOnly(
                nameof(ApplyFilterCommand),
                typeof(ICommand),
                typeof(BindableFilter),
                new PropertyMetadata(null));

            // Overridden so that Visibility changes also raise PropertyChanged.
            VisibilityProperty.OverrideMetadata(
                typeof(BindableFilter),
                new PropertyMetadata(Visibility.Visible, RaiseMyPropertyChanged));

            IsEmptyProperty = IsEmptyPropertyKey.DependencyProperty;
            WatermarkTextProperty = WatermarkTextPropertyKey.DependencyProperty;
            ApplyFilterCommandProperty = ApplyFilterCommandPropertyKey.DependencyProperty;
        }

        protected BindableFilter()
        {
            // Path reads this filter's attached OwnerColumn, then that column's ValueEvaluator, so
            // the filter always follows its column's evaluator.
            var bindingToGridBoxFilter = new Binding
            {
                Mode = BindingMode.OneWay,
                Source = this,
                Path = new PropertyPath(
                    "(0).(1)",
                    GridBoxColumn.OwnerColumnProperty,
                    ValueEvaluatorProperty)
            };
            // DataContext comes from the column's grid owner rather than the visual parent, so
            // bindings inside the filter see the grid's data context.
            var bindingToGridBox = new Binding
            {
                Mode = BindingMode.OneWay,
                Source = this,
                Path = new PropertyPath(
                    "(0).(1).(2)",
                    GridBoxColumn.OwnerColumnProperty,
                    GridBoxColumn.GridOwnerProperty,
                    DataContextProperty)
            };

            BindingOperations.SetBinding(this, ValueEvaluatorProperty, bindingToGridBoxFilter);
            BindingOperations.SetBinding(this, DataContextProperty, bindingToGridBox);

            // Created once per instance; subclasses may replace it through the protected setter.
            ApplyFilterCommand = new DelegateCommand(ApplyFilter);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        ///     Gets or sets the column identifier, which this filter is attached to.
        /// </summary>
        public string ColumnKey
        {
            get { return (string)GetValue(ColumnKeyProperty); }
            set { SetValue(ColumnKeyProperty, value); }
        }

        /// <summary>
        ///     Gets or sets the command which is triggered when filter value for the
        ///     associated column has been changed. Consumers can use this
        ///     command to apply the actual filtering and refresh the GridBox column
        ///     as well as the state of the filter to make the filter icon dirty to
        ///     the user.
        /// </summary>
        public ICommand OnFilterChangedCommand
        {
            get { return (ICommand)GetValue(OnFilterChangedCommandProperty); }
            set { SetValue(OnFilterChangedCommandProperty, value); }
        }

        /// <summary>
        ///     Gets the command which is triggered when a filter icon is clicked and
        ///     it should be visually updated to appear clean.
        /// </summary>
        public ICommand ApplyFilterCommand
        {
            get { return (ICommand)GetValue(ApplyFilterCommandProperty); }
            protected set { SetValue(ApplyFilterCommandPropertyKey, value); }
        }

        /// <summary>
        ///     Gets or sets value indicating whether the filter is empty.
        /// </summary>
        public bool IsEmpty
        {
            get { return (bool)GetValue(IsEmptyProperty); }
            protected set { SetValue(IsEmptyPropertyKey, value); }
        }

        /// <summary>
        ///     Gets the watermark text displayed inside the filter text box.
        /// </summary>
        public string WatermarkText
        {
            get { return (string)GetValue(WatermarkTextProperty); }
            protected set { SetValue(WatermarkTextPropertyKey, value); }
        }

        /// <summary>
        /// Uses the same VisibilityProperty, so this and UIElement.Visibility always read the same
        /// value.
        /// </summary>
        public Visibility Visibility
        {
            get { return (Visibility)GetValue(VisibilityProperty); }
            set { SetValue(VisibilityProperty, value); }
        }

        internal IValueEvaluator ValueEvaluator
        {
            get { return (IValueEvaluator)GetValue(ValueEvaluatorProperty); }
            set { SetValue(ValueEvaluatorProperty, value); }
        }

        public abstract bool Match(object row);

        public abstract void Clear();

        /// <summary>
        /// A missing evaluator yields null rather than throwing.
        /// </summary>
        protected virtual object ComputeBindingValue(object source)
        {
            return ValueEvaluator == null ? null : ValueEvaluator.Evaluate(source);
        }

        protected virtual void OnFilterChanged()
        {
            var onFilterChangedCommand = OnFilterChangedCommand;
            // CanExecute is checked first; the command always gets a null parameter.
            if (onFilterChangedCommand != null && onFilterChangedCommand.CanExecute(null))
            {
                onFilterChangedCommand.Execute(null);
            }
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            // Copying to a local keeps a handler removed between the check and the call from
            // causing a null reference.
            var nextEvent = this.PropertyChanged;
            if (nextEvent != null)
            {
                nextEvent(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private static void RaiseMyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((BindableFilter)d).RaisePropertyChanged(e.Property.Name);
        }

        /// <summary>
        /// Goes from the filter to its owner column, then to the grid, and runs the routed command
        /// with the grid as target.
        /// </summary>
        private void ApplyFilter()
        {
            var column = GridBoxColumn.GetOwnerColumn(this);
            var grid = GridBoxColumn.GetGridOwner(column);

            GridBoxFilterControl.ColumnFilterChangedCommand.Execute(null, grid);
        }
    }
}
