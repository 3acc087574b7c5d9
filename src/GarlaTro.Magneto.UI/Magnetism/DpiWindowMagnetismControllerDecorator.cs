/*
 * Wraps another magnetism controller and converts window geometry into DPI-adjusted coordinates
 * before that controller sees it. Most events are passed straight through, since only resize and
 * position-changing carry geometry. OnPositionChanging converts the proposed rectangle with
 * ConvertToDpi and lets the inner controller adjust it. It then maps the adjusted rectangle back
 * with ConvertFromDpi and writes the result into the caller's WindowPos.
 */
using BrariVan.Common;
using System;
using System.Drawing;
using GarlaTro.UI.WinAPI;

namespace GarlaTro.Magneto.UI.Magnetism
{
    internal sealed class DpiWindowMagnetismControllerDecorator : IWindowMagnetismController
    {
        private readonly IWindowMagnetismController _implementation;
        private readonly IWindowsApi _api;


        /// <summary>
        /// Both dependencies are required, and a null argument is rejected by Guard before any
        /// field is set.
        /// </summary>
        public DpiWindowMagnetismControllerDecorator(IWindowMagnetismController implementation, IWindowsApi api)
        {
            Guard.ArgumentIsNotNull(api, "api");
            Guard.ArgumentIsNotNull(implementation, "implementation");

            _implementation = implementation;
            _api = api;
        }


        public void OnBeginMove()
        {
            _implementation.OnBeginMove();
        }
        public void OnEndMove()
        {
            _implementation.OnEndMove();
        }
        public void OnMinimized()
        {
            _implementation.OnMinimized();
        }
        public void OnMaximized()
        {
            _implementation.OnMaximized();
        }


        public void OnResized(Size size)
        {
            // The size travels through ConvertToDpi as a POINT, so width maps to X and height to
            // Y, and the inner controller receives the converted pair.
            var dpiSize = _api.ConvertToDpi(new POINT(size.Width, size.Height));
            _implementation.OnResized(new Size(dpiSize.X, dpiSize.Y));
        }


        public Boolean OnPositionChanging(ref WindowPos windowPosition)
        {
            // WindowPos holds an origin plus a size, while the conversion works on edges, so the
            // right and bottom edges are built by addition: Left 10 with Width 200 gives Right
            // 210.
            var initialRect = new RECT(
                windowPosition.Left,
                windowPosition.Top,
                windowPosition.Left + windowPosition.Width,
                windowPosition.Top + windowPosition.Height);
            var dpiRect = _api.ConvertToDpi(initialRect);


            var pos = CreateWindowPosition(windowPosition, dpiRect);
            // The inner controller may rewrite pos by reference. Its edits are what gets converted
            // back below, and its return value is handed back unchanged.
            var result = _implementation.OnPositionChanging(ref pos);


            dpiRect = new RECT(pos.Left, pos.Top, pos.Left + pos.Width, pos.Top + pos.Height);
            initialRect = _api.ConvertFromDpi(dpiRect);
            windowPosition = CreateWindowPosition(pos, initialRect);


            return result;
        }


        public void OnPositionChanged()
        {
            _implementation.OnPositionChanged();
        }


        public void OnActivate()
        {
            _implementation.OnActivate();
        }
        public void OnDeactivate()
        {
            _implementation.OnDeactivate();
        }
        public void OnDestroyed()
        {
            _implementation.OnDestroyed();
        }
        public void OnEnableResize()
        {
            _implementation.OnEnableResize();
        }
        public void OnDisableResize()
        {
            _implementation.OnDisableResize();
        }


        public void OnGrouped(Guid groupId)
        {
            _implementation.OnGrouped(groupId);
        }
        public void OnUngrouped()
        {
            _implementation.OnUngrouped();
        }



        /// <summary>
        /// Copies the handle, insert-after handle and flags from the original and takes only
        /// position and size from the rectangle, so converting geometry leaves the window's flags
        /// and z-order target as they were.
        /// </summary>
        private static WindowPos CreateWindowPosition(WindowPos original, RECT newRect)
        {
            return new WindowPos
            {
                Handle = original.Handle,
                HandleInsertAfter = original.HandleInsertAfter,
                Flags = original.Flags,
                Left = newRect.Left,
                Top = newRect.Top,
                Height = newRect.Height,
                Width = newRect.Width
            };
        }
    }
}
