/*
 * Save-dialog abstraction: a nullable confirmation result plus the chosen file name.
 */
using System;

namespace BrariVan.Toolbar.WebApps.UI.Download
{
    public interface ISaveFileDialog
    {
        Boolean? ShowDialog();
        String FileName { get; }
    }
}
