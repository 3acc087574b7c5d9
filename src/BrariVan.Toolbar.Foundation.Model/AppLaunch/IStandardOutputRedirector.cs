/*
 * Takes an app key and a process's output and error readers so their output can be written to a
 * log file.
 */
using System.IO;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch
{
    internal interface IStandardOutputRedirector
    {
        void RedirectStandardOutputToLogFile(string appKey, StreamReader output, StreamReader error);
    }
}
