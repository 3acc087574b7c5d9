using System;
using System.Drawing.Printing;
using System.Printing;
using System.Printing.Interop;
using System.Runtime.InteropServices;
using System.Windows.Documents;
using System.Windows.Xps;
using BrariVan.Common;

namespace GarlaTro.Infrastructure.Printing
{
	/// <summary>
	/// Prints to the printer the settings name, with their copies, collation, duplex and
	/// orientation carried over into the job's print ticket through the settings' DEVMODE.
	/// </summary>
	internal sealed class PrinterService :
		IPrinterService
	{
		private readonly PrinterSettings _settings;

		public PrinterService(PrinterSettings settings)
		{
			Guard.ArgumentIsNotNull(settings, "settings");
			_settings = settings;
		}

		public void PrintDocument(DocumentPaginator documentPaginator, string description)
		{
			Guard.ArgumentIsNotNull(documentPaginator, "documentPaginator");
			using (var queue = OpenQueue(_settings.PrinterName))
			{
				var ticket = CreatePrintTicket(queue.FullName);
				queue.CurrentJobSettings.Description = description;
				PrintQueue.CreateXpsDocumentWriter(queue).Write(documentPaginator, ticket);
			}
		}

		/// <summary>
		/// A name of the form \\server\printer names a queue on that print server.
		/// </summary>
		private static PrintQueue OpenQueue(string printerName)
		{
			if (printerName.StartsWith(@"\\", StringComparison.Ordinal))
			{
				var separator = printerName.IndexOf('\\', 2);
				return new PrintQueue(new PrintServer(printerName.Substring(0, separator)), printerName.Substring(separator + 1));
			}
			return new PrintQueue(new LocalPrintServer(), printerName);
		}

		private PrintTicket CreatePrintTicket(string printerName)
		{
			// GetHdevmode writes the settings and the default page settings into a new DEVMODE,
			// whose size (public part and driver part) the structure's header gives.
			var devModeHandle = _settings.GetHdevmode();
			try
			{
				var pointer = GlobalLock(devModeHandle);
				byte[] devMode;
				try
				{
					var header = (DevMode)Marshal.PtrToStructure(pointer, typeof(DevMode));
					devMode = new byte[header._DmSize + header._DmDriverExtra];
					Marshal.Copy(pointer, devMode, 0, devMode.Length);
				}
				finally
				{
					GlobalUnlock(devModeHandle);
				}
				using (var converter = new PrintTicketConverter(printerName, PrintTicketConverter.MaxPrintSchemaVersion))
				{
					return converter.ConvertDevModeToPrintTicket(devMode);
				}
			}
			finally
			{
				GlobalFree(devModeHandle);
			}
		}

		[DllImport("kernel32.dll")]
		private static extern IntPtr GlobalLock(IntPtr handle);

		[DllImport("kernel32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		private static extern bool GlobalUnlock(IntPtr handle);

		[DllImport("kernel32.dll")]
		private static extern IntPtr GlobalFree(IntPtr handle);
	}
}
