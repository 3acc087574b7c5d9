/*
 * Abstract placeholder implementation of ISplashSession: every query returns null, IntPtr.Zero or
 * Guid.Empty, the WindowHandle setter discards its value, and every command method has an empty
 * body, so no window is touched and no events are produced.
 */
namespace GarlaTro.Magneto.CodeContracts
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using Contracts;

    /// <summary>
    /// Base type for <see cref="ISplashSession"/> contracts
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal abstract class BaseSplashSessionContract : ISplashSession
    {
        public IntPtr WindowHandle
        {
            get
            {
                // Reads never reflect an earlier set, since the setter stores nothing.
                return IntPtr.Zero;
            }
            set
            {
            }
        }

        public IWindowInfo WindowInfo
        {
            get
            {
                return null;
            }
        }

        public IObservable<ISplashEvent> EventsObservable
        {
            get
            {
                return null;
            }
        }

        Guid ISplashSession.Id
        {
            get
            {
                return Guid.Empty;
            }
        }

        /// <summary>
        /// Returns no observer, so a caller has nothing to push progress values into.
        /// </summary>
        IObserver<IUnitProgress> ISplashSession.StartFiniteStage(IFiniteStage stage, IUnitProgress target)
        {
            return null;
        }

        /// <summary>
        /// Returns no handle, so there is nothing to dispose to end the indefinite stage.
        /// </summary>
        IDisposable ISplashSession.StartIndefiniteStage(IIndefiniteStage indefiniteStage)
        {
            return null;
        }

        public void SetBehindWindow(IntPtr window)
        {
        }

        public void Freeze()
        {
        }

        public void Close()
        {
        }

        public void AdjustPosition(Point leftTopCorner)
        {
        }

        public void AdjustSize(Size size)
        {
        }

        public void AdjustSizeAndPosition(Rect sizeAndPosition)
        {
        }

        public void AdjustWindowState(WindowState windowState)
        {
        }

        public void BringToFront()
        {
        }
    }
}
