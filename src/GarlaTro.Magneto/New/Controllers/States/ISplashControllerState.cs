using GarlaTro.Magneto.New.Controllers.Commands;
using GarlaTro.Magneto.New.Views.Events;

namespace GarlaTro.Magneto.New.Controllers.States;

/// <summary>
/// One state of the splash controller: it handles the commands sent to the controller and the
/// events of its window.
/// </summary>
interface ISplashControllerState : ISplashControllerCommandVisitor, ISplashWindowEventVisitor
{
}
