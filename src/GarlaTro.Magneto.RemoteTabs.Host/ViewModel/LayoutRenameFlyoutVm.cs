using BrariVan.Common;
using GarlaTro.Magneto.RemoteTabs.Host.Model;
using GarlaTro.UI.Contracts.Modularity;
using GarlaTro.Magneto.UI.Flyout;
using GarlaTro.UI.Contracts.Flyout;
using GarlaTro.UI.Modularity;
using System;
using GarlaTro.Magneto.UI;

namespace GarlaTro.Magneto.RemoteTabs.Host.ViewModel
{
    /// <summary>
    /// This is a view model for the layout rename flyout.
    /// </summary>
    /// <seealso cref="IChangeLayoutNameFlyout" />
    internal class LayoutRenameFlyoutVm : ChangeLayoutNameFlyoutVm, ILayoutRenameFlyoutVm
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LayoutRenameFlyoutVm" /> class.
        /// </summary>
        /// <param name="title">The title of the flyout content</param>
        /// <param name="currentLayoutName">The title of the today layout package which is inside workspace package with unknown key.</param>
        /// <param name="validateNameFunc">The function that validates inserted name</param>
        /// <param name="description">The description.</param>
        public LayoutRenameFlyoutVm(string title, string currentLayoutName, Func<string, bool> validateNameFunc, string description = null) :
            base(title, currentLayoutName, validateNameFunc)
        {
            // Stays null when the caller omits description.
            Description = description;
            // This is assigned after the base constructor has run, so this Save action is the
            // ApplyCommand left in place. Save is enabled only while Validate().IsValid holds. It
            // completes the flyout with WorkspaceFlyoutResult.Apply, under Apply.Key.
            ApplyCommand = new FlyoutGenericContentAction(WorkspaceFlyoutResult.Apply.Key, "Save", new DelegateCommand(() => OnContentCompletion(WorkspaceFlyoutResult.Apply), () => Validate().IsValid), true);
        }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description { get; set; }
    }
}
