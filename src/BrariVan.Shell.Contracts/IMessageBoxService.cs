/*
 * Shows message boxes in several shapes. Content is either text or a lazily built
 * FrameworkElement, with a caption, an optional window header, buttons, an icon, a default result
 * and optional custom button texts. Some overloads take an Action<MessageBoxResult> callback, and
 * three of those return void, so for them any result reaches the caller only through the callback.
 * GetMessageBox takes the same inputs as the five-argument text overload but returns an
 * IMessageBox rather than a result.
 */
using System;
using System.Windows;

namespace BrariVan.Shell.Contracts
{
    public interface IMessageBoxService
    {
        /// <summary>
        /// Takes no buttons, icon or default result, so the implementation has to choose those
        /// itself.
        /// </summary>
        void ShowMessageBox(Action<MessageBoxResult> callback, string messageText, string caption);
        
        void ShowMessageBox(Action<MessageBoxResult> callback, string messageText, 
                string caption, MessageBoxButton button,
                MessageBoxImage icon, MessageBoxResult defaultResult);

        MessageBoxResult ShowMessageBox(string messageText, string caption, MessageBoxButton button, 
                MessageBoxImage icon, MessageBoxResult defaultResult);

        /// <summary>
        /// Extends the five-argument form with optional topmost, custom button texts and taskbar
        /// visibility, which default to false, null and false.
        /// </summary>
        MessageBoxResult ShowMessageBox(string messageText, string caption,
                MessageBoxButton button, MessageBoxImage icon,
                MessageBoxResult defaultResult, bool topmost = false, MessageBoxButtonsText buttonsText = null, 
                bool showInTaskBar = false);

        /// <summary>
        /// windowHeader is a separate string from caption here.
        /// </summary>
        MessageBoxResult ShowMessageBox(string messageText, string caption, string windowHeader,
                MessageBoxButton button, MessageBoxImage icon, 
                MessageBoxResult defaultResult,
				MessageBoxButtonsText buttonsText = null);

        /// <summary>
        /// Takes an image but no buttons or default result.
        /// </summary>
        MessageBoxResult ShowMessageBox(string messageText, string caption, MessageBoxImage image, bool showInTaskBar = false);
        
        /// <summary>
        /// Returns a result even though it also takes a callback.
        /// </summary>
        MessageBoxResult ShowMessageBox(Action<MessageBoxResult> callback, string messageText, string caption, 
                MessageBoxImage image, bool showInTaskBar = false);

        MessageBoxResult ShowMessageBox(Action<MessageBoxResult> callback, string messageText, string caption, string windowHeader,
                MessageBoxImage image, bool showInTaskBar = false, MessageBoxButtonsText buttonsText = null);
        
        /// <summary>
        /// Content is a factory delegate, so the element is only created when the delegate is
        /// invoked.
        /// </summary>
        void ShowMessageBox(Action<MessageBoxResult> callback, Func<FrameworkElement> content,
                string caption, MessageBoxButton button, MessageBoxImage icon, 
                MessageBoxResult defaultResult,
                bool topmost = false, MessageBoxButtonsText buttonsText = null);

        MessageBoxResult ShowMessageBox(Func<FrameworkElement> content, string caption, string windowHeader,
             MessageBoxButton button, MessageBoxImage icon,
             MessageBoxResult defaultResult,
             bool topmost = false, MessageBoxButtonsText buttonsText = null);

        MessageBoxResult ShowMessageBox(Func<FrameworkElement> content, string caption,
                MessageBoxButton button, MessageBoxImage icon, 
                MessageBoxResult defaultResult,
                bool topmost = false, MessageBoxButtonsText buttonsText = null);

        IMessageBox GetMessageBox(string messageText, string caption, MessageBoxButton button, 
                MessageBoxImage icon, MessageBoxResult defaultResult);
    }
}
