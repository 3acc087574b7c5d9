/*
 * Events reported by the splash controller, dispatched through Accept to one of five typed Visit
 * overloads on ISplashControllerEventVisitor.
 */
namespace GarlaTro.Magneto.New.Controllers.Events;

interface ISplashControllerEvent
{
    void Accept(ISplashControllerEventVisitor visitor);
}

interface ISplashControllerEventVisitor
{
    void Visit(PositionChangedSplashControllerEvent splashEvent);
    void Visit(FreezedSplashControllerEvent splashEvent);
    void Visit(ClosedSplashControllerEvent splashEvent);
    void Visit(ShowAnimationStartedSplashControllerEvent splashEvent);
    void Visit(ShowAnimationCompletedSplashControllerEvent splashEvent);
}
