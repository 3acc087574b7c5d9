using System;
using System.Drawing.Printing;
using System.Windows;
using System.Windows.Interop;
using BrariVan.Common;

namespace GarlaTro.Infrastructure.Printing
{
	/// <summary>
	/// Shows the system print dialog over the owner window; on OK the printer service prints
	/// with the printer and options the user picked.
	/// </summary>
	internal sealed class PrintDialogService :
		IPrintDialogService
	{
		private readonly IFactory<PrinterSettings, IPrinterService> _printerFactory;

		public PrintDialogService(IFactory<PrinterSettings, IPrinterService> printerFactory)
		{
			Guard.ArgumentIsNotNull(printerFactory, "printerFactory");
			_printerFactory = printerFactory;
		}

		public void ShowDialog(Window ownerWindow, PrintDialogClosed dialogClosed, PrintServiceFailed printServiceFailed)
		{
			Guard.ArgumentIsNotNull(dialogClosed, "dialogClosed");
			Guard.ArgumentIsNotNull(printServiceFailed, "printServiceFailed");
			bool dialogResult;
			IPrinterService printerService = null;
			try
			{
				using (var dialog = new System.Windows.Forms.PrintDialog { PrinterSettings = new PrinterSettings(), UseEXDialog = true })
				{
					var owner = new System.Windows.Forms.NativeWindow();
					if (ownerWindow != null)
					{
						owner.AssignHandle(new WindowInteropHelper(ownerWindow).Handle);
					}
					try
					{
						dialogResult = dialog.ShowDialog(owner) == System.Windows.Forms.DialogResult.OK;
					}
					finally
					{
						owner.ReleaseHandle();
					}
					if (dialogResult)
					{
						printerService = _printerFactory.Create(dialog.PrinterSettings);
					}
				}
			}
			catch (Exception e)
			{
				// No printer installed or the print spooler not running.
				printServiceFailed(e);
				return;
			}
			dialogClosed(dialogResult, printerService);
		}
	}
}
