/*
 * View-model contract for a dialog window. It combines window-context and close behaviour with
 * title, theme, buttons, sizing, topmost and activation members, plus a non-null id.
 */
using System;
using System.Windows;
using JetBrains.Annotations;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs
{
	public interface IDialogViewModel : IWindowContextViewModel, ICloseDialog
	{
		string Title { get; }
		bool IsTopMost { get; }
		Theme Theme { get; }
		WindowButtons WindowButtons { get; }
		Size? DefaultWindowSize { get; }
		Size? MinWindowSize { get; }
		void Activate();
		event Action ActivateWindow;
		bool IsWindowTitleVisible { get; }
		[NotNull] string ViewModelId { get; }
	}
}
