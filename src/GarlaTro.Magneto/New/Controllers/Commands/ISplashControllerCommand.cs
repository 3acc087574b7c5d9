/*
 * Commands sent to the splash controller, dispatched by double dispatch. Each command's Accept
 * calls the visitor overload for its own type, so a handler implements
 * ISplashControllerCommandVisitor and receives typed commands without casts. The visitor has one
 * overload for each of the twelve command types, and adding a command type means adding an
 * overload here and in every visitor.
 */
using GarlaTro.Magneto.Contracts;
using GarlaTro.Magneto.New.Controllers.Commands;

namespace GarlaTro.Magneto.New.Controllers.Commands;

interface ISplashControllerCommand
{
    void Accept(ISplashControllerCommandVisitor visitor);
}

interface ISplashControllerCommandVisitor
{
    void Visit(ShowWindowSplashControllerCommand command);
    void Visit(BehindWindowSplashControllerCommand command);
    void Visit(WindowRectSplashControllerCommand command);
    void Visit(WindowStateSplashControllerCommand command);
    void Visit(FreezeSplashControllerCommand command);
    void Visit(StageSplashControllerCommand command);
    void Visit(WindowInfoSplashControllerCommand command);
    void Visit(CloseSplashControllerCommand command);
    void Visit(WindowSizeSplashControllerCommand command);
    void Visit(WindowPositionSplashControllerCommand command);
    void Visit(SplashInfoControllerCommand command);
    void Visit(BringToFronthControllerCommand command);
}
