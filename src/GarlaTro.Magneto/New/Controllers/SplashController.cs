// GarlaTro.Magneto.New.Controllers.SplashController: the splash window's state machine, driven by
// SplashScreenService and SplashSession; its states reach it through ISplashControllerStateContext.
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Media;
using BrariVan.Common;
using GarlaTro.Magneto.New.Controllers.Commands;
using GarlaTro.Magneto.New.Controllers.Events;
using GarlaTro.Magneto.New.Controllers.States;
using GarlaTro.Magneto.New.Views;
using GarlaTro.UI.Utility;

namespace GarlaTro.Magneto.New.Controllers
{
    /// <summary>
    /// Hands each command and each window event to the current state. A command the current state
    /// postpones waits until the state changes, and is then handed to the new state in the order it
    /// came. Not thread safe: commands and window events come on the window's thread.
    /// </summary>
    internal sealed class SplashController : ISplashController, ISplashControllerStateContext
    {
        private readonly Subject<ISplashControllerEvent> _events = new Subject<ISplashControllerEvent>();

        private readonly Queue<ISplashControllerCommand> _postponed = new Queue<ISplashControllerCommand>();

        private ISplashControllerState _state;

        private bool _replaying;

        public SplashController(ISplashWindow window)
        {
            Guard.ArgumentIsNotNull(window, "window");
            Window = window;
            _state = new InitSplashControllerState(this);
            Window.Subscribe(windowEvent => windowEvent.Accept(_state));
        }

        public Rect OriginalWindowRect { get; set; }

        public ISplashWindow Window { get; private set; }

        public void Execute(ISplashControllerCommand command)
        {
            Guard.ArgumentIsNotNull(command, "command");
            command.Accept(_state);
        }

        public IDisposable Subscribe(IObserver<ISplashControllerEvent> observer)
        {
            return _events.Subscribe(observer);
        }

        public void ChangeState(ISplashControllerState newState)
        {
            Guard.ArgumentIsNotNull(newState, "newState");
            _state = newState;
            if (_replaying)
            {
                // The replay below goes on with the new state.
                return;
            }

            _replaying = true;
            try
            {
                ISplashControllerState replayedState;
                do
                {
                    replayedState = _state;
                    var postponed = _postponed.ToArray();
                    _postponed.Clear();
                    foreach (var command in postponed)
                    {
                        command.Accept(_state);
                    }
                }
                while (replayedState != _state && _postponed.Count > 0);
            }
            finally
            {
                _replaying = false;
            }
        }

        public void Postpone(ISplashControllerCommand command)
        {
            _postponed.Enqueue(command);
        }

        public void Raise(ISplashControllerEvent splashControllerEvent)
        {
            _events.OnNext(splashControllerEvent);
        }

        /// <summary>
        /// The whole screen that holds the rect's top-left corner, in the window's units.
        /// </summary>
        public Rect GetMaximisedWindowRect(Rect windowRect)
        {
            Screen screen = Screen.FromPoint(windowRect.Location);
            return screen.ConvertRectWithDpi(screen.Bounds);
        }

        public ISplashControllerState CreateShowAnimationState()
        {
            return new ShowAnimationSplashControllerState(this);
        }

        public ISplashControllerState CreateClosedState()
        {
            return new ClosedSplashControllerState(this);
        }

        public ISplashControllerState CreateMaximizedState()
        {
            return new MaximizedSplashControllerState(this);
        }

        public ISplashControllerState CreateMinimizedState()
        {
            return new MinimizedSplashControllerState(this);
        }

        public ISplashControllerState CreateNormalState()
        {
            return new NormalSplashControllerState(this);
        }

        public ISplashControllerState CreateNormalWithCoefficientState()
        {
            return new NormalWithCoefficientSplashControllerState(this);
        }

        public ISplashControllerState CreateDragState()
        {
            return new DragSplashControllerState(this);
        }

        /// <summary>
        /// The requester's images belong to its thread; the window gets its own copy.
        /// </summary>
        public ImageSource CloneIcon(ImageSource imageSource)
        {
            return imageSource == null ? null : imageSource.CloneCurrentValue();
        }
    }
}
