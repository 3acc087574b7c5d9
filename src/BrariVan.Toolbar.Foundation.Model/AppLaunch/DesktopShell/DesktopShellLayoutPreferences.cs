/*
 * Holds the two layout auto-save intervals in seconds, starting at 30 seconds for the save after a
 * change and 300 seconds for the periodic save. The setters turn zero or negative values into
 * null, and the layout service treats null as that mode being off.
 */
using System;



namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell
{
    internal sealed class DesktopShellLayoutPreferences
    {
        private static readonly TimeSpan DefaultAutoSaveOnChangeInterval = TimeSpan.FromSeconds(30);

        private static readonly TimeSpan DefaultAutoSaveInterval = TimeSpan.FromMinutes(5);



        private int? _autoSaveIntervalSec;

        private int? _autoSaveOnChangeIntervalSec;

        public DesktopShellLayoutPreferences ()
        {
            _autoSaveOnChangeIntervalSec = (int)DefaultAutoSaveOnChangeInterval.TotalSeconds;
            _autoSaveIntervalSec = (int)DefaultAutoSaveInterval.TotalSeconds;
        }

        public int? AutoSaveIntervalSec
        {
            get { return _autoSaveIntervalSec; }
            set
            {
                // A null value passes through unchanged because null <= 0 is false, so assigning
                // null also turns the periodic save off.
                _autoSaveIntervalSec = value <= 0 ? null : value;
            }
        }

        public int? AutoSaveOnChangeIntervalSec
        {
            get { return _autoSaveOnChangeIntervalSec; }
            set
            {
                _autoSaveOnChangeIntervalSec = value <= 0 ? null : value;
            }
        }



        public override string ToString ()
        {
            return $"AutoSaveIntervalSec: {AutoSaveIntervalSec}, AutoSaveOnChangeIntervalSec: {AutoSaveOnChangeIntervalSec}";
        }
    }
}
