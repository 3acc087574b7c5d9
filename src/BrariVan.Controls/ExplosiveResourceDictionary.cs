using System;
using System.ComponentModel;
using System.Windows;
using Common.Logging;
using BrariVan.Controls.Resources;


namespace BrariVan.Controls
{
	public class ExplosiveResourceDictionary : ResourceDictionary
	{
		/// <summary>
		/// Logs direct use outside design mode; throws in addition when a debugger is attached.
		/// </summary>
		private static readonly ILog Logger = LogManager.GetLogger("BrariVan.Controls");

		public ExplosiveResourceDictionary()
		{
			// A new DependencyObject serves only to query design mode. In the designer the
			// dictionary loads without logging.
			if (!DesignerProperties.GetIsInDesignMode(new DependencyObject()))
			{
				Logger.Error(Messages.ResourceDictionaryShouldNotBeUsedDirectlyLogMessage);
				// Without a debugger the error is only logged and construction succeeds.
				if (System.Diagnostics.Debugger.IsAttached)
				{
					throw new InvalidOperationException("This resource dictionary should not be used directly.");
				}
			}
		}
	}
}
