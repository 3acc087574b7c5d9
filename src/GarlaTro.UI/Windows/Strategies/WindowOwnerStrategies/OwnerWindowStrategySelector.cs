/*
 * Picks which of two injected owner strategies runs, based on the owner option in the controller
 * part. Default always runs the first strategy and Attached always runs the second. Detached
 * decides by placement: it uses the first strategy only when an owner window exists and the
 * placement is unset or CenterOwner, and the second otherwise.
 */
using BrariVan.Common;
using BrariVan.Shell.Contracts;

using GarlaTro.UI.Contracts.Constants;

namespace GarlaTro.UI.Windows.Strategies.WindowOwnerStrategies
{
    internal sealed class OwnerWindowStrategySelector : IWindowStrategy
    {
        private readonly IWindowStrategy _ownerWindowStrategy;
        private readonly IWindowStrategy _topOwnerWindowStrategy;

        #region Constructors

        public OwnerWindowStrategySelector(IWindowStrategy ownerWindowStrategy,
                                           IWindowStrategy topOwnerWindowStrategy)
        {
            Guard.ArgumentIsNotNull(ownerWindowStrategy, nameof(ownerWindowStrategy));
            Guard.ArgumentIsNotNull(topOwnerWindowStrategy, nameof(topOwnerWindowStrategy));

            _ownerWindowStrategy = ownerWindowStrategy;
            _topOwnerWindowStrategy = topOwnerWindowStrategy;
        }

        #endregion Constructors

        #region IWindowStrategy

        public void Apply(WindowStrategyContext context)
        {
            // There is no default case, so an option value not listed here applies neither
            // strategy and leaves the owner handle unchanged.
            switch (context.WindowStrategyControllerPart.OwnerSpecification)
            {
                case WindowOwnerOption.Detached:
                    ApplyDefault(context, context.WindowStrategyControllerPart.WindowPlacement);
                    break;
                case WindowOwnerOption.Default:
                    _ownerWindowStrategy.Apply(context);
                    break;
                case WindowOwnerOption.Attached:
                    _topOwnerWindowStrategy.Apply(context);
                    break;
            }
        }

        #endregion IWindowStrategy

        #region Helper Methods

        private void ApplyDefault(WindowStrategyContext context, WindowPlacement? placement)
        {
            if (context.OwnerWindow != null)
            {
                // Examples: Detached with an owner and a null placement runs the owner strategy.
                // Detached with an owner and PrimaryScreenTopRight runs the top-owner strategy.
                // Detached without an owner runs the top-owner strategy whatever the placement.
                if (placement == null ||
                    placement == WindowPlacement.CenterOwner)
                {
                    _ownerWindowStrategy.Apply(context);
                    return;
                }
            }

            // placement is set to other than CenterOwner or context.OwnerWindow == null

            _topOwnerWindowStrategy.Apply(context);
        }

        #endregion Helper Methods
    }
}
