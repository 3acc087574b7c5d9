/*
 * A splash screen for one application entry point instance: it takes progress reports, shows on
 * its own or at a given window layout, hands over to the real window with a boolean result, marks
 * errors and comes to the front.
 */
using System.Threading.Tasks;
using System.Windows;
using GarlaTro.Magneto.Ambassador.Contracts;
using GarlaTro.Magneto.MissionControl.Contracts;
using GarlaTro.UI.Contracts.Windows;

namespace GarlaTro.Magneto.MissionControl.UI
{
    internal interface ISplashScreen
    {
        DesktopShellApplicationEntryPointInstanceDto EntryPoint { get; }

        void Report(DesktopShellProgressDto progress);
        void Show();

        void Show(WindowLayout window);

        Task<bool> ShowWindowAndCloseSplashScreen(IAmbassadorWindowComponentDescriptor descriptor);
        void Error();
        void BringToFront();
    }
}
