/*
 * Events raised by the splash window, routed through Accept to one of six typed Visit overloads on
 * ISplashWindowEventVisitor.
 */
namespace GarlaTro.Magneto.New.Views.Events;

interface ISplashWindowEvent
{
    void Accept (ISplashWindowEventVisitor visitor);
}

interface ISplashWindowEventVisitor
{
    void Visit(PositionChangedSplashWindowEvent windowEvent);
    void Visit(ShowAnimationCompletedSplashWindowEvent windowEvent);
    void Visit(StateChangedSplashWindowEvent windowEvent);
    void Visit(MouseLeftButtonDownSplashWindowEvent windowEvent);
    void Visit(ClosingSplashWindowEvent windowEvent);
    void Visit(ClosedSplashWindowEvent windowEvent);
}
