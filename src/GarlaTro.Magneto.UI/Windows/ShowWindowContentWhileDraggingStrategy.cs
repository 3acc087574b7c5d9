/*
 * Window-procedure hook that, only while software rendering is forced, degrades full-window
 * dragging for the length of a move. On a move system command it calls the degradation handler and
 * keeps the disposable it returns. On WM_EXITSIZEMOVE it disposes that disposable. Every other
 * message is ignored, and the handled flag is never changed, so messages continue to other
 * handlers.
 */
using System;
using System.Reactive.Disposables;

using Common.Logging;

using BrariVan.Common;

using GarlaTro.UI.Contracts.Windows;
using GarlaTro.UI.WinAPI;

namespace GarlaTro.Magneto.UI.Windows
{
    internal class ShowWindowContentWhileDraggingStrategy : IShowWindowContentWhileDraggingStrategy
    {
        private static readonly ILog Logger = LogManager.GetLogger<ShowWindowContentWhileDraggingStrategy>();
        private readonly IDragFullWindowDegradationHandler _degradationHandler;
        private readonly bool _softwareRenderingForced;
        /// <summary>
        /// Starts as Disposable.Empty, so an exit message before any move disposes nothing;
        /// assigning a new handler result also disposes the previous one.
        /// </summary>
        private readonly SerialDisposable _disposable = new SerialDisposable { Disposable = Disposable.Empty };

        public ShowWindowContentWhileDraggingStrategy(IDragFullWindowDegradationHandler degradationHandler, bool softwareRenderingForced)
        {
            Guard.ArgumentIsNotNull(degradationHandler, nameof(degradationHandler));
            _degradationHandler = degradationHandler;
            _softwareRenderingForced = softwareRenderingForced;
        }

        public void WndProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            var message = (WindowsMessage)msg;
            // When software rendering is not forced, the hook does nothing for any message.
            if (_softwareRenderingForced)
            {
                try
                {
                    // The low four bits of a WM_SYSCOMMAND wParam carry system-internal data, so
                    // they are masked off: a caption drag sending 0xF012 becomes 0xF010, the Win32
                    // SC_MOVE value.
                    if ((int)message == (int)WindowsMessage.WM_SYSCOMMAND && (wParam.ToInt32() & 0xFFF0) == (int)SysCommands.SC_MOVE)
                    {
                        _disposable.Disposable = _degradationHandler.Degrade();
                    }

                    if ((int)message == (int)WindowsMessage.WM_EXITSIZEMOVE)
                    {
                        _disposable.Disposable.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    // Failures are logged as warnings instead of propagating out of the window
                    // procedure.
                    Logger.WarnFormat("Exception during processing WndProc. Message type: {0}, Excpetion: {1}", message, ex);
                }
            }
        }
    }
}
