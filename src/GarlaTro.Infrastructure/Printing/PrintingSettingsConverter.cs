/*
 * Translates the application's PrintingSettings into a System.Drawing.Printing.PrinterSettings
 * object, copying only the values the caller set and leaving the printer defaults for the rest.
 */
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Printing;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Infrastructure.Contracts.Printing;

namespace GarlaTro.Infrastructure.Printing
{
	[SuppressMessage("ReSharper", "InconsistentNaming")]
	internal sealed class PrintingSettingsConverter : IFactory<PrintingSettings, PrinterSettings>
	{
		[SuppressMessage("ReSharper", "PossibleInvalidOperationException")]
		[SuppressMessage("ReSharper", "AssignNullToNotNullAttribute")]
		public PrinterSettings Create(PrintingSettings settings)
		{
			Guard.ArgumentIsNotNull(settings, "settings");

			var printerSettings = new PrinterSettings();
			// A null Collate keeps the PrinterSettings default instead of forcing false.
			if (settings.Collate != null)
			{
				printerSettings.Collate = settings.Collate.Value;
			}

			// Only Landscape and Portrait change the page settings; any other orientation value
			// keeps the default.
			switch (settings.PageOrientation)
			{
				case PrintingPageOrientation.Landscape:
					printerSettings.DefaultPageSettings.Landscape = true;
					break;
				case PrintingPageOrientation.Portrait:
					printerSettings.DefaultPageSettings.Landscape = false;
					break;
			}
			// IsTwoSided has three states: true picks a duplex mode, false forces Simplex, and
			// null leaves the duplex setting untouched.
			if (settings.IsTwoSided == true)
			{
				printerSettings.Duplex = GetDuplexMode(settings.PageOrientation);
			}
			else if (settings.IsTwoSided == false)
			{
				printerSettings.Duplex = Duplex.Simplex;
			}
			printerSettings.Copies = settings.Copies;
			return printerSettings;
		}

		/// <summary>
		/// Landscape maps to Horizontal; Portrait and any other value map to Vertical.
		/// </summary>
		private static Duplex GetDuplexMode(PrintingPageOrientation orientation)
		{
			return orientation == PrintingPageOrientation.Landscape ? Duplex.Horizontal : Duplex.Vertical;
		}
	}
}
