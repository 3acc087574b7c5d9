/*
 * Carries the arguments passed to a later launch of the app, and whether to bring the window
 * forward. Null arguments become an empty array, and bringing forward defaults to true.
 */
using System;

namespace BrariVan.Toolbar.Foundation.UI.Framework
{
    public class StartupNextInstanceEventArgs : EventArgs
    {
        public bool BringToForeground { get; set; }
        /// <summary>
        /// Private set keeps the array reference fixed after construction, but its elements can
        /// still be changed.
        /// </summary>
        public string[] Args { get; private set; }

        public StartupNextInstanceEventArgs(string[] args) : this(args, true) { }

        public StartupNextInstanceEventArgs(string[] args, bool bringToFront)
        {
            if (args == null)
            {
                args = new string[0];
            }
            Args = args;
            BringToForeground = bringToFront;
        }
    }
}
