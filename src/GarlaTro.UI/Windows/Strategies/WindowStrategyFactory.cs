/*
 * Builds preconfigured window strategies that share one screen service.
 */
using System.Collections.Concurrent;
using System.Windows;
using BrariVan.Common;
using BrariVan.Shell.Contracts;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.UI.Windows.Strategies.WindowPositionStrategies;

namespace GarlaTro.UI.Windows.Strategies
{
    internal sealed class WindowStrategyFactory : IWindowStrategyFactory
    {
        /// <summary>
        /// Cascade step used for both axes of the ladder, so each next window of a family opens 27
        /// units right of and 27 below the previous one.
        /// </summary>
        private const int NextWindowOffset = 27;

        private readonly IScreenService _screenService;
        
        public WindowStrategyFactory(IScreenService screenService)
        {
            Guard.ArgumentIsNotNull(screenService, "screenService");
            _screenService = screenService;
        }

        /// <summary>
        /// Create window position strategy that centers window within the screen under the mouse cursor
        /// </summary>
        public IWindowStrategy CreatePrimaryScreenCenterStrategy()
        {
            CenterPrimaryScreenWindowPositionStrategy initialPositionStrategy = new CenterPrimaryScreenWindowPositionStrategy(_screenService);
            ICorrectionWindowPositionStrategy correctionPositionStrategy = new VisibleScreenCorrectionWindowPositionStrategy(_screenService);
            // The same centering instance is the first placement and also the strategy the
            // correction receives until a family window has been moved.
            return new LastMovedWindowPositionStrategy(initialPositionStrategy, initialPositionStrategy, correctionPositionStrategy, new Vector(NextWindowOffset, NextWindowOffset));
        }

        /// <summary>
        /// Create move window into the visible screen correction position strategy
        /// </summary>
        public IWindowStrategy CreateVisibleScreenCorrectionStrategy() => new VisibleScreenWindowPositionStrategy(_screenService);
    }
}
