/*
 * When the context has an owner window, calls RestoreMinimized on it and then copies its handle
 * into the component window's OwnerHandle. Without an owner window nothing changes.
 */
using BrariVan.Common;

using GarlaTro.UI.Contracts.Windows;

namespace GarlaTro.UI.Windows.Strategies.WindowOwnerStrategies
{
    internal sealed class OwnerWindowStrategy : IWindowStrategy
    {
        #region IWindowStrategy

        public void Apply(WindowStrategyContext context)
        {
            if (context.OwnerWindow != null)
            {
                context.OwnerWindow.RestoreMinimized();
                context.ComponentWindow.OwnerHandle = context.OwnerWindow.Handle;
            }
        }

        #endregion IWindowStrategy
    }
}
