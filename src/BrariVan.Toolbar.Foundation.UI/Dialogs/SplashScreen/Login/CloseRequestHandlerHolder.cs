/*
 * Holds an optional close callback that stays null until something assigns it.
 */
namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login
{
    using System;

    public class CloseRequestHandlerHolder : ICloseRequestHandlerHolder
    {
        public Action? Close { get; set; }
    }
}
