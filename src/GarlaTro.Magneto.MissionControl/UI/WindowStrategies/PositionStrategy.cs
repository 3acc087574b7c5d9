/*
 * Computes screen positions for component windows by running window strategies over stand-alone
 * contexts. Each context wraps a window from the injected factory, with null components,
 * NullUiRepository.Default and a controller part carrying the family key. GetPosition runs the
 * centering strategy and then the correction strategy, and keeps the context under the component
 * key so OnMove can track later moves and OnClose can remove it and close its window.
 * CorrectPosition only runs the correction over a throwaway context. The contexts sit in a
 * ConcurrentDictionary, so adds, lookups and removals need no extra locking.
 */
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using System.Collections.Concurrent;
using System.Windows;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Modularity.Components;
using GarlaTro.UI.Windows;
using GarlaTro.UI.Windows.Strategies;

namespace GarlaTro.Magneto.MissionControl.UI.WindowStrategies
{
    /// <summary>
    /// Strategy for determining the placement of windows on the screen.
    /// </summary>
    internal sealed class PositionStrategy : IPositionStrategy
    {
        private readonly IFactory<IWindow> _windowFactory;
        private readonly IWindowStrategy _correctionStrategy;
        private readonly IWindowStrategy _newPositionStrategy;
        /// <summary>
        /// Contexts created by GetPosition, keyed by component key; an entry stays until OnClose
        /// removes it.
        /// </summary>
        private readonly ConcurrentDictionary<UiKey, WindowStrategyContext> _contexts;

        /// <summary>
        /// Initializes a new instance of the <see cref="PositionStrategy"/> class with the specified factories.
        /// </summary>
        /// <param name="windowFactory">Factory for creating window instances.</param>
        /// <param name="windowStrategyFactory">Factory for creating window strategies.</param>
        /// <exception cref="System.ArgumentNullException">Thrown when the windowFactory or windowStrategyFactory is null.</exception>
        public PositionStrategy(IFactory<IWindow> windowFactory, IWindowStrategyFactory windowStrategyFactory)
        {
            Guard.ArgumentIsNotNull(windowFactory, nameof(windowFactory));
            Guard.ArgumentIsNotNull(windowStrategyFactory, nameof(windowStrategyFactory));

            _windowFactory = windowFactory;
            _contexts = new ConcurrentDictionary<UiKey, WindowStrategyContext>();
            // Both strategies are created once here and reused for every context.
            _correctionStrategy = windowStrategyFactory.CreateVisibleScreenCorrectionStrategy();
            _newPositionStrategy = windowStrategyFactory.CreatePrimaryScreenCenterStrategy();
        }

        /// <inheritdoc />
        public Point CorrectPosition(Rect windowRect)
        {
            // The context gets an empty family key and is never registered, so OnMove and OnClose
            // cannot reach it.
            var context = CreateContext(UiKey.Empty, windowRect);

            _correctionStrategy.Apply(context);

            return context.ComponentWindow.Location;
        }

        /// <inheritdoc />
        public Point GetPosition(UiKey componentKey, UiKey familyKey, Size windowSize)
        {
            // Starts at the origin with the requested size, e.g. 800 by 600 gives a rect from
            // (0,0) to (800,600); the location that is returned comes from the strategies below.
            var rect = new Rect(new Point(0, 0), windowSize);
            var context = CreateContext(familyKey, rect);

            RegisterContext(componentKey, context);

            // Centering runs first and correction second, so the correction works on the centered
            // location and its result is what is returned.
            _newPositionStrategy.Apply(context);
            _correctionStrategy.Apply(context);

            return context
                .ComponentWindow
                .Location;
        }

        /// <inheritdoc />
        public void OnMove(UiKey componentKey, Point newPosition)
        {
            // Keeps the stored window in step with the real one; a key with no registered context
            // is ignored.
            if (TryGetContext(componentKey, out WindowStrategyContext context))
            {
                context
                    .ComponentWindow
                    .Location = newPosition;
            }
        }

        /// <inheritdoc />
        public void OnClose(UiKey componentKey)
        {
            if (TryRemoveContext(componentKey, out WindowStrategyContext context))
            {
                context
                    .ComponentWindow
                    .Close();
            }
        }

        private void RegisterContext(UiKey componentKey, WindowStrategyContext context)
        {
            // TryAdd leaves an existing entry in place, so a second GetPosition for the same key
            // keeps the first context while still returning the position computed for the new one.
            _contexts.TryAdd(componentKey, context);
        }

        private bool TryGetContext(UiKey componentKey, out WindowStrategyContext context)
        {
            return _contexts.TryGetValue(componentKey, out context);
        }
        
        private bool TryRemoveContext(UiKey componentKey, out WindowStrategyContext context)
        {
            return _contexts.TryRemove(componentKey, out context);
        }

        private WindowStrategyContext CreateContext(UiKey familyKey, Rect windowRect)
        {
            var window = _windowFactory.Create();

            window.Width = windowRect.Width;
            window.Height = windowRect.Height;
            window.Location = windowRect.Location;

            IWindowStrategyControllerPart controller = new WindowStrategyControllerPart(familyKey);

            return new WindowStrategyContext(
                NullUiComponent.Value,
                NullUiComponent.Value,
                window,
                NullUiRepository.Default,
                null,
                controller);
        }
    }
}
