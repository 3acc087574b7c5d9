/*
 * Exposes a menu as component content. The constructor builds a controller tree rooted at _root
 * and an initial region view model, and passes this instance into that tree's context. When a menu
 * part changes, Replace rebuilds view parts up the parent chain. At the top it builds a new region
 * view model on the UI task factory, swaps it into _content, raises ContentChanged and disposes
 * the old one. Content is read-only from outside, and Dispose releases whichever view model is
 * current.
 */
#region Using Directives
  using System;
  using System.ComponentModel;
  using System.Threading.Tasks;
  using GarlaTro.UI.Contracts.Menuitem;
  using BrariVan.Common;
  using GarlaTro.UI.Contracts.Modularity.ComponentParts;
  using GarlaTro.UI.Contracts.Modularity.Controllers.Menu;
  using GarlaTro.UI.Utility;
  using GarlaTro.Magneto.UI.Menu.MenuViewPart;
  using GarlaTro.Magneto.UI.Menu.ViewModels;
  using System.Windows;
#endregion

namespace GarlaTro.Magneto.UI.Menu
{
    internal sealed class MagnetoMenuContentComponentPart : IModifiableContentComponentPart, IMenuController, IMagnetoMenuModelChangeTracker
    {
        private readonly IMagnetoMenuViewModelBuilder _viewModelBuilder;
   /// <summary>
   /// Volatile so that a reader sees the reference most recently stored by UpdateContent, which
   /// runs as a task on the UI factory.
   /// </summary>
   volatile IMagnetoMenuRegionViewModel _content;
   volatile DataTemplate _contentTemplate;
        private readonly TaskFactory _uiTaskFactory;

        private readonly IHaveChildrenMenuElement _root;

        public MagnetoMenuContentComponentPart(IMenuViewPart menuViewPart, DataTemplate contentTemplate, IMagnetoMenuItemViewModelFactory menuItemViewModelFactory, TaskFactory uiTaskFactory)
        {
            _viewModelBuilder = new MagnetoMenuViewModelBuilder(uiTaskFactory, menuItemViewModelFactory);
            // The context receives this instance, which is the IMagnetoMenuModelChangeTracker
            // whose Replace handles later part changes.
            _root = new MenuViewPartControllerFactory().Build(new MagnetoComponentMenuInstanceContext(this, menuViewPart.OwningComponent), menuViewPart);
            _content = _viewModelBuilder.Build(menuViewPart);
            _contentTemplate = contentTemplate;
            _uiTaskFactory = uiTaskFactory;
        }

        #region IContentComponentPart Members

        public event EventHandler<PropertyChangedEventArgs<object>> ContentChanged;

        public object Content
        {
            get
            {
                return _content;
            }
            set
            {
                // Content changes only through Replace and UpdateContent, so an external
                // assignment always throws.
                throw new InvalidOperationException("Menu content can not be updated externally");
            }
        }

        /// <summary>
        /// Add and remove keep nothing, so subscribers are never notified, and the ContentTemplate
        /// setter raises no event either.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<DataTemplate>> ContentTemplateChanged
        {
            add
            {
            }
            remove
            {
            }
        }

        public DataTemplate ContentTemplate
        {
            get
            {
                return _contentTemplate;
            }
            set
            {
                _contentTemplate = value;
            }
        }

        #endregion
        #region IMenuController Members

        public IHaveChildrenMenuElement Root
        {
            get
            {
                return _root;
            }
        }

  #endregion
        #region IDisposable Members

        public void Dispose()
        {
            _content.Dispose();
        }
#endregion
        #region MenuViewPart.IMagnetoMenuModelChangeTracker member

        /// <summary>
        /// Walks up the controller chain. Example: an item two levels deep changes. ReplaceItem
        /// swaps previous for next in its parent's part, the parent takes the returned part, and
        /// Replace recurses with the parent, its old part and the new one. This repeats until a
        /// controller with no parent is reached. There the whole new part is built into a view
        /// model on the UI task factory and installed by UpdateContent.
        /// </summary>
        public void Replace(IMenuViewPartController partOwner, IMenuViewPart previous, IMenuViewPart next)
        {
            var MenuItemViewModel = partOwner.Parent; // If we have a parent

            if (MenuItemViewModel != null) // then we replace the item with a new one.
            {
                IMenuViewPart parentPart = MenuItemViewModel.Part;
                IMenuViewPart newPart = parentPart.ReplaceItem(previous, next);

                MenuItemViewModel.Part = newPart;

                Replace(MenuItemViewModel, parentPart, newPart);
            }
            else
            {
                _uiTaskFactory.StartNew(() =>
                {
                    this.UpdateContent(_viewModelBuilder.Build(next));
                }
                );
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// ContentChanged handlers run before the old view model is disposed, so they can still use
        /// it. No event is raised when the same instance is passed again.
        /// </summary>
        private void UpdateContent(IMagnetoMenuRegionViewModel MenuViewModel)
        {
            IMagnetoMenuRegionViewModel previous = _content; //Atomic
            _content = MenuViewModel;

            if (previous != MenuViewModel)
            {
                this.RaiseEvent(ContentChanged, new PropertyChangedEventArgs<object>(previous, MenuViewModel));
            }

            if (previous != null)
            {
                previous.Dispose();
            }
        }

        #endregion
    }
}
