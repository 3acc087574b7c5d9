/*
 * Chooses a position strategy for a window from the controller part's placement and whether an
 * owner window exists, then applies it. A component is positioned by placement only the first time
 * its key passes through. Later calls for the same key, and any call whose part reports the
 * position as already set, use the already-set strategy. Keys are kept in a set and removed when
 * the controller raises Destroyed, so a recreated component with the same key is positioned again.
 */
using BrariVan.Common;
using BrariVan.Shell.Contracts;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;

using System.Collections.Generic;

namespace GarlaTro.UI.Windows.Strategies.WindowPositionStrategies
{
    internal sealed class WindowPositionStrategySelector : IWindowStrategy
    {
        private readonly IWindowStrategy _positionAlreadySet;
        private readonly IWindowStrategy _centerOwnerStrategy;
        private readonly IWindowStrategy _centerScreenStrategy;
        private readonly IWindowStrategy _topRightScreenStrategy;
        private readonly IWindowStrategy _pureCenterActiveScreenStrategy;
        /// <summary>
        /// Component keys that have already been positioned. An entry is added on first Apply and
        /// removed on Destroyed.
        /// </summary>
        private readonly HashSet<UiKey> _views;

        #region Constructors

        public WindowPositionStrategySelector(IWindowStrategy positionAlreadySet,
                                              IWindowStrategy centerOwnerStrategy,
                                              IWindowStrategy centerScreenStrategy,
                                              IWindowStrategy topRightScreenStrategy,
                                              IWindowStrategy pureCenterActiveScreenStrategy)
        {
            Guard.ArgumentIsNotNull(centerOwnerStrategy, nameof(centerOwnerStrategy));
            Guard.ArgumentIsNotNull(centerScreenStrategy, nameof(centerScreenStrategy));
            Guard.ArgumentIsNotNull(topRightScreenStrategy, nameof(topRightScreenStrategy));
            Guard.ArgumentIsNotNull(positionAlreadySet, nameof(positionAlreadySet));
            Guard.ArgumentIsNotNull(pureCenterActiveScreenStrategy, nameof(pureCenterActiveScreenStrategy));

            _positionAlreadySet = positionAlreadySet;
            _centerOwnerStrategy = centerOwnerStrategy;
            _centerScreenStrategy = centerScreenStrategy;
            _topRightScreenStrategy = topRightScreenStrategy;
            _pureCenterActiveScreenStrategy = pureCenterActiveScreenStrategy;
            _views = new HashSet<UiKey>();
        }

        #endregion Constructors

        #region IWindowStrategy

        public void Apply(WindowStrategyContext context)
        {
            GetStrategy(context).Apply(context);
        }

        #endregion IWindowStrategy

        #region Helper Methods

        private IWindowStrategy GetStrategy(WindowStrategyContext context)
        {
            // HasStrategyApplied records the key as a side effect. It is evaluated first, so the
            // key is recorded even when IsPositionAlreadySet is true and the second condition
            // decides the result.
            if (HasStrategyApplied(context) ||
                context.WindowStrategyControllerPart.IsPositionAlreadySet)
            {
                return _positionAlreadySet;
            }

            // A missing placement is treated as CenterOwner.
            WindowPlacement placement = context.WindowStrategyControllerPart.WindowPlacement ?? WindowPlacement.CenterOwner;

            return GetStrategy(context, placement);
        }

        private IWindowStrategy GetStrategy(WindowStrategyContext context, WindowPlacement placement)
        {
            switch (placement)
            {
                // CenterOwner without an owner window breaks out of the switch to the fallback
                // below, which returns the center-screen strategy.
                case WindowPlacement.CenterOwner:
                    if (context.OwnerWindow != null)
                    {
                        return _centerOwnerStrategy;
                    }
                    break;
                case WindowPlacement.PrimaryScreenTopRight:
                    return _topRightScreenStrategy;
                case WindowPlacement.PrimaryScreenCenter:
                    return _centerScreenStrategy;
                case WindowPlacement.AlreadySet:
                    return _positionAlreadySet;
                case WindowPlacement.PureCenterActiveScreen:
                    return _pureCenterActiveScreenStrategy;
            }

            // Default is CenterOwner
            if (context.OwnerWindow == null)
            {
                // Also reached for a placement value not listed above. Example: an unlisted value
                // with no owner gives center screen, and the same value with an owner gives center
                // owner.
                return _centerScreenStrategy;
            }

            return _centerOwnerStrategy;
        }

        private bool HasStrategyApplied(WindowStrategyContext context)
        {
            // True when the key had already been recorded, which means this component was
            // positioned before.
            return !Bind(context.ComponentController);
        }

        private bool Bind(IController controller)
        {
            // HashSet.Add returns false for a key already present, so the Destroyed handler is
            // attached only once per recorded key.
            if (_views.Add(controller.ComponentKey))
            {
                controller.Destroyed += UnBind;

                return true;
            }

            return false;
        }

        private void UnBind(object sender, System.EventArgs e)
        {
            // The cast requires Destroyed to be raised with the controller itself as the sender.
            var controller = (IController)sender;
            controller.Destroyed -= UnBind;

            _views.Remove(controller.ComponentKey);
        }

        #endregion Helper Methods
    }
}
