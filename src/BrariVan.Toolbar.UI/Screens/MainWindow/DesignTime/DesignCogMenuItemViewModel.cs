using System.Windows.Input;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;
using BrariVan.Toolbar.UI.Screens.MainWindow.Settings;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.DesignTime
{
    /// <summary>
    /// Designer-only menu item; the null command means clicking it does nothing in the preview.
    /// </summary>
    [ManualRegistration]
    public class DesignCogMenuItemViewModel : BaseCogMenuItemViewModel
    {
        /// <summary>
        /// Initializes an instance of a <see cref="DesignCogMenuItemViewModel" />
        /// </summary>
        /// <param name="item">Item</param>
        /// <param name="bold">Should the item be shown in bold</param>
        public DesignCogMenuItemViewModel(string item, bool bold)
        {
            Text = item;
            Bold = bold;
        }

        /// <inheritdoc />
        public override IAsyncCommand<ModifierKeys> Command => null;

        /// <inheritdoc />
        public override bool Bold { get; }
    }
}
