/*
 * Classifies the current Windows visual style by calling native theme and desktop-composition
 * functions on every request, with no caching. It returns Classic when theming is off for the app
 * or no theme is active. It returns XP when the composition query returns the not-found HRESULT,
 * and otherwise Aero or Basic depending on whether composition is enabled. Any exception from the
 * native calls, such as a missing DLL or entry point, is logged and reported as "Unknown".
 * IsAeroThemeUsed is a string comparison against the Aero label.
 */
namespace BrariVan.Toolbar.Foundation.Model.SystemInformation
{
    using System;
    using System.Runtime.InteropServices;
    using global::Common.Logging;

    public class ThemeTypeService : IThemeTypeService
    {
        private const string Unknown = "Unknown";
        private const string WindowsClassic = "Windows Classic";
        private const string WindowsBasic = "Windows Basic";
        private const string XP = "XP Themed";
        private const string Aero = "Aero";
        /// <summary>
        /// The one return code from DwmIsCompositionEnabled that is read as "no desktop composition
        /// API", which maps to the XP label.
        /// </summary>
        private const uint HResultNotFound = 0x80070490;
        private static readonly ILog Log = LogManager.GetLogger<ThemeTypeService>();

        public string GetTheme()
        {
            return RetrieveWindowsTheme();
        }

        public bool IsAeroThemeUsed()
        {
            // Re-runs the native detection each time instead of reading a stored result.
            return GetTheme() == Aero;
        }

        private static string RetrieveWindowsTheme()
        {
            /*
             * http://stackoverflow.com/questions/1738536/how-to-detect-windows-7-basic-theme
             * http://msdn.microsoft.com/en-us/library/ms740526(VS.85).aspx
             * http://msdn.microsoft.com/en-us/library/ms633561(v=VS.85).aspx
             */
            try
            {
                int appThemed = UxThemeApi.IsAppThemed();
                int themeActive = UxThemeApi.IsThemeActive();

                // Convert.ToBoolean treats any non-zero int as true, so both calls must return
                // non-zero to get past the Classic case.
                if (!Convert.ToBoolean(appThemed) || !Convert.ToBoolean(themeActive))
                {
                    // classic
                    return WindowsClassic;
                }

                bool compositionEnabled;
                // Every other return code, including other failures, falls through, and the out
                // flag alone then chooses between Aero and Basic.
                if (DwmApi.DwmIsCompositionEnabled(out compositionEnabled) == HResultNotFound)
                {
                    // xp
                    return XP;
                }

                return compositionEnabled ? Aero : WindowsBasic;
            }
            catch (Exception e)
            {
                Log.Warn("No Win API functions can be imported for theme determimation", e);
                return Unknown;
            }
        }

        /// <summary>
        /// Binds by exact export name in uxtheme; both functions return the Win32 BOOL as an int.
        /// </summary>
        private static class UxThemeApi
        {
            [DllImport("uxtheme", ExactSpelling = true)]
            public static extern int IsThemeActive();

            [DllImport("uxtheme", ExactSpelling = true)]
            public static extern int IsAppThemed();
        }

        /// <summary>
        /// The out bool is marshalled as a 4-byte Win32 BOOL by default, and the raw HRESULT is
        /// returned as uint so it can be compared with the constant.
        /// </summary>
        private static class DwmApi
        {
            [DllImport("dwmapi.dll")]
            public static extern uint DwmIsCompositionEnabled(out bool enabled);
        }
    }
}
