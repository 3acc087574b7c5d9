using System;
using System.Windows;
using BrariVan.Common;
using BrariVan.Shell.Contracts;
using GarlaTro.Contracts;

namespace GarlaTro.Infrastructure.Printing
{
	/// <summary>
	/// Tells the user that printing failed, in a message box, then hands the error on to the
	/// suppressing strategy, which decides whether it is swallowed.
	/// </summary>
	internal sealed class PrintingExceptionHandlingStrategy :
		IExceptionHandlingStrategy
	{
		private readonly IExceptionHandlingStrategy _suppressStrategy;
		private readonly IMessageBoxBuilder _messageBoxAdapter;

		public PrintingExceptionHandlingStrategy(IExceptionHandlingStrategy suppressStrategy, IMessageBoxBuilder messageBoxAdapter)
		{
			Guard.ArgumentIsNotNull(suppressStrategy, "suppressStrategy");
			Guard.ArgumentIsNotNull(messageBoxAdapter, "messageBoxAdapter");
			_suppressStrategy = suppressStrategy;
			_messageBoxAdapter = messageBoxAdapter;
		}

		public bool HandleError(Exception error)
		{
			ShowError(error);
			return _suppressStrategy.HandleError(error);
		}

		public void HandleOrRethrow(Exception error)
		{
			ShowError(error);
			_suppressStrategy.HandleOrRethrow(error);
		}

		private void ShowError(Exception error)
		{
			// An aggregate shows the message of the error it wraps.
			_messageBoxAdapter.WithTitle(Properties.Resources.PrintingErrorTitle)
			                  .WithContent(error.GetBaseException().Message)
			                  .WithButtons(MessageBoxButton.OK)
			                  .WithIcon(MessageBoxImage.Error)
			                  .Build()
			                  .ShowAsync();
		}
	}
}
