/*
 * Services that controller states rely on. Through this context a state reaches the splash window,
 * reads and writes OriginalWindowRect, replaces itself via ChangeState, passes commands to
 * Postpone and raises controller events. New states come from the Create methods, so states obtain
 * their successors here rather than constructing them. Icon cloning and maximised-rect calculation
 * are also provided here.
 */
using System.Windows;
using System.Windows.Media;
using GarlaTro.Magneto.New.Controllers.Commands;
using GarlaTro.Magneto.New.Controllers.Events;
using GarlaTro.Magneto.New.Views;

namespace GarlaTro.Magneto.New.Controllers.States;

interface ISplashControllerStateContext
{
    Rect OriginalWindowRect { get; set; }

    public ISplashWindow Window { get; }

    void ChangeState(ISplashControllerState newState);

    void Postpone(ISplashControllerCommand command);

    void Raise(ISplashControllerEvent splashControllerEvent);

    public Rect GetMaximisedWindowRect(Rect windowRect);

    public ISplashControllerState CreateShowAnimationState();
    public ISplashControllerState CreateClosedState();
    public ISplashControllerState CreateMaximizedState();
    public ISplashControllerState CreateMinimizedState();
    public ISplashControllerState CreateNormalState();
    public ISplashControllerState CreateNormalWithCoefficientState();
    public ISplashControllerState CreateDragState();

    public ImageSource CloneIcon(ImageSource imageSource);
}
