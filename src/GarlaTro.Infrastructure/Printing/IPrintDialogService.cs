/*
 * Shows a print dialog owned by a window, reporting its outcome and printer through callbacks.
 */
using System.Windows;

namespace GarlaTro.Infrastructure.Printing
{
    internal delegate void PrintDialogClosed(bool dialogResult, IPrinterService printerService);
    
    internal interface IPrintDialogService
    {
        void ShowDialog(Window ownerWindow, PrintDialogClosed dialogClosed, PrintServiceFailed printServiceFailed);
    }
}
