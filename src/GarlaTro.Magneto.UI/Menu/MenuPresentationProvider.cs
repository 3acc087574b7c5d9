/*
 * Creates the content component part for each menu view part. The menu item template is looked up
 * once by its resource key in the constructor. Every call to GetContentComponentPart adapts the
 * incoming view part to a menu view part and wraps it in a new MagnetoMenuContentComponentPart,
 * which shares that template and the item view-model factory.
 */
#region Using Directives
  using System.Threading.Tasks;
  using System.Windows;
  using BrariVan.Common;
  using GarlaTro.UI.Contracts.Modularity.ComponentParts;
  using GarlaTro.UI.Modularity.ComponentFactories;
  using GarlaTro.UI.Modularity.ViewParts;
  using GarlaTro.Magneto.UI.Menu.MenuViewPart;
  using GarlaTro.Magneto.UI.Menu.ViewModels;
  using GarlaTro.Magneto.UI.Menu.Views;
  using GarlaTro.Magneto.UI.Windows;
#endregion

namespace GarlaTro.Magneto.UI.Menu
{
    internal sealed class MenuPresentationProvider : BaseViewPartPresentationProvider
    {
        private readonly IMagnetoMenuItemViewModelFactory _menuItemViewModelFactory;

        readonly DataTemplate _viewModelTemplate;

        public MenuPresentationProvider(IViewPartRepository repository, IMagnetoMenuItemViewModelFactory menuItemViewModelFactory, TaskFactory taskFactory) : base(repository, taskFactory)
        {
            Guard.ArgumentIsNotNull(repository, "repository");
            Guard.ArgumentIsNotNull(menuItemViewModelFactory, "menuFactory");
            Guard.ArgumentIsNotNull(taskFactory, "taskFactory");
            _menuItemViewModelFactory = menuItemViewModelFactory;
            _viewModelTemplate = ComponentBuilderStepExtensions.GetDataTemplate(MagnetoMenuConstants.SlimWindowMenuButtonTemplateKey);
        }

        /// <summary>
        /// The new part uses the UI task factory passed here, not the one given to the constructor,
        /// when it rebuilds its content.
        /// </summary>
        protected override IContentComponentPart GetContentComponentPart(IViewPart viewPart, TaskFactory uiTaskFactory)
        {
            var builder = new MenuViewPartAdapterBuilder();
            return new MagnetoMenuContentComponentPart(builder.Adapt(viewPart), _viewModelTemplate, _menuItemViewModelFactory, uiTaskFactory);
        }
    }
}
