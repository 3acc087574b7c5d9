using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;

using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;

using ISelectionController = BrariVan.Shell.Contracts.Modularity.Controllers.ISelectionController;
using ITitleController     = BrariVan.Shell.Contracts.Modularity.Controllers.ITitleController;

#pragma warning disable 809

namespace GarlaTro.UI.Modularity.Components
{
    /// <summary>
    /// An UI component, which is represents an area of UI (like Button, ComboBox, etc.) able to participate in document view selection.
    /// </summary>
    public abstract class BaseRegionComponent : BaseUiComponent, IRegionController, ISelectionComponentPart, IIconComponentPart, IToolTipComponentPart
    {
        /// <summary>
        /// Shared by every instance, and also used as the lock object in AddHandler and
        /// RemoveHandler, so subscriptions to this event serialize across all components.
        /// </summary>
        private static readonly object SelectedChangedEventKey = new object();

        /// <summary>
        /// Initializes new instance to use.
        /// </summary>
        /// <param name="componentKey">The key, that represents contained component instances concrete region.</param>
        /// <param name="regionKey">The key, that represents contained component instances concrete region.</param>
        /// <param name="taskFactory">Internal task factory, that's used to orchestrate component API calls and whose threads are used to handle component events by UI.</param>
        protected BaseRegionComponent(UiKey componentKey, UiKey regionKey, TaskFactory taskFactory) : base(componentKey, regionKey, taskFactory)
        {
        }

        /// <summary>
        /// An event, that's raised when component becomes selected or deselected.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<bool>> IsSelectedChanged
        {
            add
            {
                // Registering through AddHandler also binds the parts, which hooks
                // SelectionPart.IsSelectedChanged; without a subscriber the part's changes are
                // never forwarded.
                AddHandler(SelectedChangedEventKey, value);
            }
            remove
            {
                RemoveHandler(SelectedChangedEventKey, value);
            }
        }

        /// <summary>
        /// Raised when the component icon changed.
        /// </summary>
        public virtual event EventHandler<PropertyChangedEventArgs<ImageSource>> IconChanged
        {
            // Subscriptions are discarded, so handlers attached here are never called; a derived
            // type must override the event to report icon changes.
            add
            {
                // No events will be raised.
            }
            remove
            {
                // No events will be raised.
            }
        }

        /// <summary>
        /// Indicates, whether this component is the one currently selected in a <see cref="ISelectionController.ParentSelectionController"/> controller or not.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                // Read on the component's task scheduler and blocks until done; an exception from
                // the part is rethrown here as its inner exception.
                return SafeExecute(() => SelectionPart.IsSelected);
            }
        }

        /// <summary>
        /// Gets or sets an icon that might be used by particular shell implementation to represent component in the UI.
        /// Typically, the icon represents component's state (enabled/disabled) or the type of an item the component represents.
        /// </summary>
        /// <exception cref="InvalidOperationException">If component is frozen.</exception>
        public ImageSource Icon
        {
            get
            {
                // Unlike IsSelected and Title, icon reads and writes go straight to the part
                // without being scheduled on the task factory.
                return IconPart.Icon;
            }
            set
            {
                // Throws InvalidOperationException after Freeze; the part is left unchanged in
                // that case.
                ValidateIsFrozen();
                IconPart.Icon = value;
            }
        }

        /// <summary>
        /// Gets or sets an object, that represents explanation of the tooltip of the component.
        /// </summary>
        /// <exception cref="InvalidOperationException">If component is frozen.</exception>
        public object ToolTip
        {
            get
            {
                return ToolTipPart.ToolTip;
            }
            set
            {
                // Freezing only blocks writes made through the component; code holding ToolTipPart
                // directly can still change it.
                ValidateIsFrozen();
                ToolTipPart.ToolTip = value;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="DataTemplate"/> that specifies the visualization of the data object in the <see cref="ToolTip" />.
        /// </summary>
        /// <exception cref="InvalidOperationException">If component is frozen.</exception>
        public DataTemplate ToolTipTemplate
        {
            get
            {
                return ToolTipPart.ToolTipTemplate;
            }
            set
            {
                // Same frozen check as ToolTip; the template and the tooltip object are stored
                // separately on the part.
                ValidateIsFrozen();
                ToolTipPart.ToolTipTemplate = value;
            }
        }

        /// <summary>
        /// Selects this component as <see cref="ISelectionController.ParentSelectionController"/>'s selection visible content.
        /// </summary>
        /// <returns>The value indicating, whether the selection applied or not.</returns>
        public bool Select()
        {
            // Runs on the component's scheduler and blocks until done. Select is not checked
            // against the frozen state, so selection can still change after Freeze.
            return SafeExecute<bool>(SelectionPart.Select);
        }

        /// <summary>
        /// Implementation of binding component to part instances.
        /// </summary>
        protected override void OnBindParts()
        {
            // The base call hooks TitlePart first; both run inside BindParts under the lock, so
            // this subscription happens only once per instance.
            base.OnBindParts();

            // Subscribes with an instance method and is never unsubscribed here, so the part keeps
            // a reference to this component.
            SelectionPart.IsSelectedChanged += OnPartIsSelectedChanged;
        }


        /// <summary>
        /// Hadnles selection part state changes and forwards it's outside via events.
        /// </summary>
        /// <param name="arguments">Event data.</param>
        protected virtual void OnIsSelectedChanged(PropertyChangedEventArgs<bool> arguments)
        {
            // Looks up handlers by key; once Destroy has disposed the handler list, this finds
            // none and nothing is raised.
            RaiseEvent(SelectedChangedEventKey, arguments);
        }

        /// <summary>
        /// Handles the state change accepted by selection part.
        /// </summary>
        private void OnPartIsSelectedChanged(object sender, PropertyChangedEventArgs<bool> arguments)
        {
            OnIsSelectedChanged(arguments);
        }

        ///<summary>
        /// Selection part implementation.
        ///</summary>
        public abstract ISelectionComponentPart SelectionPart { get; }

        ///<summary>
        /// Icon part implementation.
        ///</summary>
        public abstract IIconComponentPart IconPart { get; }

        ///<summary>
        /// Tool tip part implementation.
        ///</summary>
        public abstract IToolTipComponentPart ToolTipPart { get; }
    }
}
