/*
 * Describes one archived layout version and classifies it by the prefix of its Suffix string.
 * Label turns that class into display text.
 */
using System;

namespace BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces
{
    public class LayoutArchiveVersionDto
    {
        public string Suffix { get; set; }
        public DateTimeOffset? Timestamp { get; set; }
        public LayoutDto Layout { get; set; }
        public string RawLayoutData { get; set; }

        public bool IsManualSave => this.Suffix?.StartsWith("ManualSave_", StringComparison.OrdinalIgnoreCase) == true;

        public bool IsBeforeRestore => this.Suffix?.StartsWith("BeforeRestore_", StringComparison.OrdinalIgnoreCase) == true;

        /// <summary>
        /// ManualSave_ is checked before BeforeRestore_, and both prefix checks ignore case. A null
        /// or unmatched suffix, such as "Startup_1", falls through to "Saved on startup".
        /// </summary>
        public string Label
        {
            get
            {
                if(this.IsManualSave)
                {
                    return "Manualy saved";
                }

                if(this.IsBeforeRestore)
                {
                    return "Before restore";
                }

                return "Saved on startup";
            }
        }
    }
}
