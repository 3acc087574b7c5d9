/*
 * Provides an abstract UI component whose selection, command, input gesture, icon and tooltip
 * members forward to separate part objects that a subclass supplies through abstract properties.
 * Each setter calls ValidateIsFrozen before writing to its part, and each getter reads straight
 * from the part. IsSelected and Select go through SafeExecute. Selection changes reach subscribers
 * because OnBindParts hooks the selection part's event and re-raises it from this component's own
 * handler store. Controller lookup falls back to the current command object when the base lookup
 * finds nothing.
 */
namespace GarlaTro.UI.Modularity.Components
{
    using System;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Media;
    using BrariVan.Common;
    using BrariVan.Common.Commands;
    using BrariVan.Shell.Contracts.Modularity;
    using BrariVan.Shell.Contracts.Modularity.Controllers;
    using GarlaTro.UI.Contracts.Modularity.ComponentParts;

    public abstract class BaseCommandComponent : BaseUiComponent, IUiCommandController,
        ISelectionComponentPart, ITitleComponentPart, ICommandComponentPart, IInputGestureComponentPart, IIconComponentPart,
        IToolTipComponentPart
    {
        /// <summary>
        /// One shared key object, so that add, remove and raise for IsSelectedChanged all address
        /// the same handler list in the base store.
        /// </summary>
        private static readonly object IsSelectedChangedEventKey = new object();

        /// <summary>
        /// The forwarding members below dereference these parts directly, so a subclass must return
        /// usable parts before any of those members is touched.
        /// </summary>
        public abstract ISelectionComponentPart SelectionPart { get; }
        public abstract ICommandComponentPart CommandPart { get; }
        public abstract IInputGestureComponentPart InputGesturePart { get; }
        public abstract IIconComponentPart IconPart { get; }
        public abstract IToolTipComponentPart ToolTipPart { get; }

        protected BaseCommandComponent(
            UiKey componentKey, UiKey regionKey, TaskFactory taskFactory)
            : base(componentKey, regionKey, taskFactory)
        {
        }

        /// <summary>
        /// Handlers live in the base class's keyed store instead of a delegate field, and are
        /// raised from OnIsSelectedChanged.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<bool>> IsSelectedChanged
        {
            add { AddHandler(IsSelectedChangedEventKey, value); }
            remove { RemoveHandler(IsSelectedChangedEventKey, value); }
        }

        /// <summary>
        /// The accessors are empty, so subscriptions are dropped and nothing is raised here unless
        /// a subclass overrides the event.
        /// </summary>
        public virtual event EventHandler<PropertyChangedEventArgs<ImageSource>> IconChanged
        {
            add { }
            remove { }
        }

        #region ISelectionComponentPart impl

        public bool IsSelected
        {
            get { return SafeExecute(() => SelectionPart.IsSelected); }
        }

        public bool Select()
        {
            // With a method group, SelectionPart is read when the delegate is built, before
            // SafeExecute runs; the lambda in IsSelected defers that read into SafeExecute.
            return SafeExecute(SelectionPart.Select);
        }

        #endregion

        #region ICommandComponentPart impl

        public IExecuteNotifyCommand Command
        {
            get { return CommandPart.Command; }
            set
            {
                // The part is written only after the frozen check returns; the other setters
                // follow the same order.
                ValidateIsFrozen();
                CommandPart.Command = value;
            }
        }

        #endregion

        #region IInputGestureComponentPart impl

        public System.Windows.Input.InputGesture InputGesture
        {
            get
            {
                return InputGesturePart.InputGesture;
            }
            set
            {
                ValidateIsFrozen();
                InputGesturePart.InputGesture = value;
            }
        }

        #endregion

        #region IIconComponentPart impl

        public ImageSource Icon
        {
            get
            {
                return IconPart.Icon;
            }
            set
            {
                ValidateIsFrozen();
                IconPart.Icon = value;
            }
        }

        #endregion

        #region IToolTipComponentPart impl

        public object ToolTip
        {
            get { return ToolTipPart.ToolTip; }
            set
            {
                ValidateIsFrozen();
                ToolTipPart.ToolTip = value;
            }
        }

        public DataTemplate ToolTipTemplate
        {
            get { return ToolTipPart.ToolTipTemplate; }
            set
            {
                ValidateIsFrozen();
                ToolTipPart.ToolTipTemplate = value;
            }
        }

        #endregion

        #region IController impl

        /// <summary>
        /// The base lookup wins; otherwise the command itself is tried, so a command implementing
        /// TController is returned as the controller, while a null command or a non-matching type
        /// gives false with a null output.
        /// </summary>
        public override bool TryGetController<TController>(out TController controller)
        {
            if (base.TryGetController(out controller))
            {
                return true;
            }

            controller = Command as TController;

            return controller != null;
        }

        #endregion

        #region BaseUiComponent members

        protected override void OnBindParts()
        {
            // Without this subscription, selection changes made inside the part would never reach
            // IsSelectedChanged subscribers on the component.
            SelectionPart.IsSelectedChanged += OnPartIsSelectedChanged;
        }

        #endregion

        private void OnPartIsSelectedChanged(object sender, PropertyChangedEventArgs<bool> arguments)
        {
            OnIsSelectedChanged(arguments);
        }

        /// <summary>
        /// A subclass can override this to react to selection changes; calling the base raises the
        /// event with the part's original arguments.
        /// </summary>
        protected virtual void OnIsSelectedChanged(PropertyChangedEventArgs<bool> arguments)
        {
            RaiseEvent(IsSelectedChangedEventKey, arguments);
        }
    }
}
