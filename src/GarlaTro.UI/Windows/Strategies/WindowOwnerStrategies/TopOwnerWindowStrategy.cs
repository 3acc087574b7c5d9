/*
 * Makes the window resolved from the fixed top-owner key the owner of the component window,
 * ignoring the component's own owner. When the repository cannot resolve that key, OwnerHandle is
 * set to zero, so the window becomes owner-less instead of keeping an earlier owner.
 */
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;

using GarlaTro.UI.Contracts.Windows;

namespace GarlaTro.UI.Windows.Strategies.WindowOwnerStrategies
{
    internal sealed class TopOwnerWindowStrategy : IWindowStrategy
    {
        private readonly UiKey _topOwnerKey;

        #region Constructors

        public TopOwnerWindowStrategy(UiKey topOwnerKey)
        {
            _topOwnerKey = topOwnerKey;
        }

        #endregion Constructors

        #region WindowOwnerStrategy

        public void Apply(WindowStrategyContext context)
        {
            Guard.ArgumentIsNotNull(context, nameof(context));

            IWindow topOwnerWindow;
            if (context.UiRepository.TryResolveController(_topOwnerKey, out topOwnerWindow))
            {
                context.ComponentWindow.OwnerHandle = topOwnerWindow.Handle;
            }
            else
            {
                context.ComponentWindow.OwnerHandle = System.IntPtr.Zero;
            }
        }

        #endregion WindowOwnerStrategy
    }
}
