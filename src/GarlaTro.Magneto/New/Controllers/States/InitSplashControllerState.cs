/*
 * Acts as the splash controller's starting state: geometry and info commands are stored in the
 * shared context or pushed to the window before it appears. A show command applies the stored
 * rectangle according to the window state, shows the window and switches the context to the
 * show-animation state. A close command applies the rectangle unchanged and switches to the closed
 * state. Size and position commands each replace only their half of OriginalWindowRect, so show or
 * close uses whatever rectangle the commands built up last.
 */
using System.Linq;
using System.Windows;
using BrariVan.Common;
using GarlaTro.Magneto.New.Controllers.Commands;
using GarlaTro.UI.Utility;

namespace GarlaTro.Magneto.New.Controllers.States {
    internal sealed class InitSplashControllerState : BaseSplashControllerState {
        public InitSplashControllerState(ISplashControllerStateContext context)
            : base(context) {
        }

        public override void Visit(ShowWindowSplashControllerCommand command) {
            Guard.ArgumentIsNotNull(command, nameof(command), null);
            // Only Normal and Maximized set geometry here; any other window state shows the window
            // with its current rect.
            switch (this.Context.Window.WindowState) {
                case WindowState.Normal: {
                        this.SetWindowRectWithCoefficient();
                        break;
                    }
                case WindowState.Maximized: {
                        this.SetMaximizedWindowRect();
                        break;
                    }
            }
            // The window is disabled and shown topmost before the state changes, so the animation
            // state takes over a window that is already visible.
            this.Context.Window.Disable();
            this.Context.Window.ShowTopMost();
            ISplashControllerState state = this.Context.CreateShowAnimationState();
            this.Context.ChangeState(state);
        }

        public override void Visit(CloseSplashControllerCommand command) {
            Guard.ArgumentIsNotNull(command, nameof(command), null);
            // Closing before showing applies the plain original rect, without the coefficient
            // scaling that showing uses.
            this.SetWindowRect();
            ISplashControllerState state = this.Context.CreateClosedState();
            this.Context.ChangeState(state);
        }

        public override void Visit(WindowStateSplashControllerCommand command) {
            Guard.ArgumentIsNotNull(command, nameof(command), null);
            this.Context.Window.WindowState = command.WindowState;
        }

        public override void Visit(WindowRectSplashControllerCommand command) {
            Guard.ArgumentIsNotNull(command, nameof(command), null);
            this.Context.OriginalWindowRect = command.Rect;
        }

        public override void Visit(WindowSizeSplashControllerCommand command) {
            Guard.ArgumentIsNotNull(command, nameof(command), null);
            // Keeps the stored location and swaps only the size, so size and position commands can
            // arrive in either order.
            this.Context.OriginalWindowRect = new Rect(this.Context.OriginalWindowRect.Location, command.Size);
        }

        public override void Visit(WindowPositionSplashControllerCommand command) {
            Guard.ArgumentIsNotNull(command, nameof(command), null);
            this.Context.OriginalWindowRect = new Rect(command.Point, this.Context.OriginalWindowRect.Size);
        }

        public override void Visit(SplashInfoControllerCommand command) {
            Guard.ArgumentIsNotNull(command, nameof(command), null);
            this.Context.Window.SetApplicationName(command.ApplicationName);
            this.Context.Window.SetApplicationVersion(command.ApplicationVersion);
            // Icons pass through the context's CloneIcon before reaching the window rather than
            // being handed over as received.
            this.Context.Window.SetApplicationIcon(this.Context.CloneIcon(command.ApplicationIcon));
            this.Context.Window.SetBrandIcon(this.Context.CloneIcon(command.BrandIcon));
            this.Context.Window.SetSnapshot(this.Context.CloneIcon(command.Snapshot));
        }

        private void SetWindowRect() {
            this.Context.Window.SetWindowRect(this.Context.OriginalWindowRect);
            this.Context.Window.SetSplashScreenContentSize(this.Context.OriginalWindowRect.Size);
        }

        private void SetMaximizedWindowRect() {
            Rect rect = this.Context.GetMaximisedWindowRect(this.Context.OriginalWindowRect);
            this.Context.Window.SetWindowRect(rect);
            this.Context.Window.SetSplashScreenContentSize(rect.Size);
        }

        private void SetWindowRectWithCoefficient() {
            Rect coefficientRect = NormalWithCoefficientSplashControllerState.GetWindowRect(this.Context.OriginalWindowRect, this.Context.Window.AnimationSizeCoefficient);
            Screen screen = Screen.FromPoint(this.Context.OriginalWindowRect.Location);
            // If the scaled rect's top-left lies outside the DPI-converted bounds of the screen
            // holding the original location, the unscaled original rect is used instead.
            if (!screen.ConvertRectWithDpi(screen.Bounds).Contains(coefficientRect.Location)) {
                coefficientRect = this.Context.OriginalWindowRect;
            }
            this.Context.Window.SetWindowRect(coefficientRect);
            // The content size stays the original size even when the window rect itself was
            // scaled.
            this.Context.Window.SetSplashScreenContentSize(this.Context.OriginalWindowRect.Size);
        }
    }
}
