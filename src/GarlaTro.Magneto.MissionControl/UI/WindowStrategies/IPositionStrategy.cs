/*
 * Places windows by component key: it corrects a position for a window rectangle, proposes one
 * from the component, family key and size, and is told of moves and closes.
 */
using System.Windows;
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.MissionControl.UI.WindowStrategies
{
    internal interface IPositionStrategy
    {
        Point CorrectPosition(Rect windowRect);
        Point GetPosition(UiKey componentKey, UiKey familyKey, Size windowSize);
        void OnMove(UiKey componentKey, Point newPosition);
        void OnClose(UiKey componentKey);
    }
}
