using System;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using System.Windows;
using BrariVan.Common;
using BrariVan.Shell.Contracts;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;

namespace GarlaTro.Magneto.UI.Windows.TabContainer
{
    /// <summary>
    /// A window with a single tab is resized the way that tab's size is controlled (whether its
    /// content controls the size, the sizing mode and size to content), following the tab's
    /// changes; a window with several tabs is resized freely.
    /// </summary>
    internal class ControlledResizeCalculator : IComponentCountObserver
    {
        private readonly SerialDisposable _singleComponentSubscription = new SerialDisposable();

        public Task OnSingleComponent(OwnerTabContainerComponentContext containerComponentContext, int version, IMagnetoTabComponent singleComponent)
        {
            var tab = (IControlledSizeComponentController)singleComponent;
            // The handlers keep this version, so changes of a tab that is no longer alone are
            // dropped as stale.
            EventHandler<PropertyChangedEventArgs<bool>> isSizeControlledChanged = (s, e) => Update(containerComponentContext, version, tab);
            EventHandler<PropertyChangedEventArgs<SizingMode>> sizingModeChanged = (s, e) => Update(containerComponentContext, version, tab);
            EventHandler<PropertyChangedEventArgs<SizeToContent>> sizeToContentChanged = (s, e) => Update(containerComponentContext, version, tab);
            tab.IsSizeControlledChanged += isSizeControlledChanged;
            tab.SizingModeChanged += sizingModeChanged;
            tab.SizeToContentChanged += sizeToContentChanged;
            _singleComponentSubscription.Disposable = Disposable.Create(() =>
            {
                tab.IsSizeControlledChanged -= isSizeControlledChanged;
                tab.SizingModeChanged -= sizingModeChanged;
                tab.SizeToContentChanged -= sizeToContentChanged;
            });

            return Update(containerComponentContext, version, tab);
        }

        public Task OnMultipleComponents(OwnerTabContainerComponentContext containerComponentContext, int version, IMagnetoTabComponent[] components)
        {
            _singleComponentSubscription.Disposable = Disposable.Empty;
            return UpdateWindow(containerComponentContext, version, false, SizingMode.Manual, SizeToContent.Manual);
        }

        public void Dispose()
        {
            _singleComponentSubscription.Dispose();
        }

        private static Task Update(OwnerTabContainerComponentContext containerComponentContext, int version, IControlledSizeComponentController tab)
        {
            return UpdateWindow(containerComponentContext, version, tab.IsSizeControlled, tab.SizingMode, tab.SizeToContent);
        }

        private static Task UpdateWindow(OwnerTabContainerComponentContext containerComponentContext, int version, bool isSizeControlled, SizingMode sizingMode, SizeToContent sizeToContent)
        {
            return containerComponentContext.ExecuteOnUiIfNotStaleAsync(c =>
            {
                c.Window.IsSizeControlled = isSizeControlled;
                c.Window.SizingMode = sizingMode;
                c.Window.SizeToContent = sizeToContent;
            }, version);
        }
    }
}
