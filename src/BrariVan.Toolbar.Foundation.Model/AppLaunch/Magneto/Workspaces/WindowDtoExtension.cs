/*
 * Two WindowDto helpers: one changes a minimized window back to normal on the object itself, and
 * the other sets IsUnloaded on the result of MakeCopy instead of on the argument.
 */
using System.Windows;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces
{
    public static class WindowDtoExtension
    {
        public static void RestoreWindowState(this WindowDto windowDto)
        {
            if (windowDto.WindowState == WindowState.Minimized)
            {
                windowDto.WindowState = WindowState.Normal;
            }
        }

        public static WindowDto WithIsUnloaded(this WindowDto windowDto, bool isUnloaded)
        {
            var newWindowDto = windowDto.MakeCopy();
            newWindowDto.IsUnloaded = isUnloaded;
            return newWindowDto;
        }
    }
}
