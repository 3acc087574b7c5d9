/*
 * Holds dialog settings as plain auto-properties with no logic, so unset ones keep type defaults:
 * false, null and a zero Size.
 */
using System.Windows;
using System.Windows.Media;

namespace BrariVan.Controls
{
    public class DialogOptions
    {
        public ImageSource Icon { get; set; }

        public string DialogTitle { get; set; }

        public bool ShowInTaskBar { get; set; }

        public bool AllowResize { get; set; }

        public bool HideOkCancelButtons { get; set; }

        public Size DialogSize { get; set; }
    }
}
