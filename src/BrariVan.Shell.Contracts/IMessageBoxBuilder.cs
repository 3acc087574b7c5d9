/*
 * Fluent builder for message boxes: every With, As and Show method returns the builder so that
 * settings chain, and Build produces the IMessageBox that is then shown or closed. Content can be
 * given as a ready object or as a function returning it. A callback can be attached that takes the
 * MessageBoxResult.
 */
namespace BrariVan.Shell.Contracts {
  using System;
  using System.Windows;
  using BrariVan.Shell.Contracts.Modularity;

  public interface IMessageBoxBuilder {
    IMessageBoxBuilder WithOwner(UiKey ownerKey);
    IMessageBoxBuilder WithTitle(string title);
    IMessageBoxBuilder WithCaption(string caption);
    IMessageBoxBuilder WithContent(object content);
    IMessageBoxBuilder WithContent(Func<object> contentFunc);
    IMessageBoxBuilder WithButtons(MessageBoxButton buttons);
    IMessageBoxBuilder WithIcon(MessageBoxImage image);
    IMessageBoxBuilder WithDefaultResult(MessageBoxResult defaultResult);
    IMessageBoxBuilder AsTopmost();
    IMessageBoxBuilder ShowInTaskBar();
    IMessageBoxBuilder WithYesButtonText(string text);
    IMessageBoxBuilder WithNoButtonText(string text);
    IMessageBoxBuilder WithOkButtonText(string text);
    IMessageBoxBuilder WithCancelButtonText(string text);
    IMessageBoxBuilder WithCallback(Action<MessageBoxResult> callback);
    IMessageBoxBuilder WithoutCopyInfo();
    IMessageBox Build();
  }
}
