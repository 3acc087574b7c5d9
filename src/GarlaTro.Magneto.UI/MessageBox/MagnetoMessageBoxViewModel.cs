/*
 * Drives a modal message box: it builds four button models from the parameters, exposes caption,
 * image, content and copy text for binding, and reports the user's choice through a task. A button
 * command stores its result and closes the window. The controller's Closed event then removes the
 * handlers and completes the task, falling back to Cancel, No or None when no button was pressed.
 * Ctrl+C and CopyCommand both put a plain-text summary of the box on the clipboard.
 */
using System;
using System.Diagnostics.Contracts;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using GarlaTro.Magneto.UI.Properties;
using GarlaTro.UI.Contracts.Modularity.Controllers;
using GarlaTro.UI.Modularity.Controllers;
using GarlaTro.UI.Windows;
using ControlsResources = BrariVan.Controls.Properties.Resources;

namespace GarlaTro.Magneto.UI.MessageBox
{
    internal sealed class MagnetoMessageBoxViewModel : IMagnetoMessageBoxViewModel
    {
        private readonly IViewController _controller;
        private readonly IMagnetoMessageBoxParameters _parameters;
        private readonly IMagnetoClipboard _clipboard;
        /// <summary>
        /// Completed only in OnClosed, so the task from GetResultAsync finishes when the view
        /// closes, not when a button is clicked.
        /// </summary>
        private readonly TaskCompletionSource<MessageBoxResult> _valueSource;
        private readonly MagnetoMessageBoxButtonViewModel _buttonOk;
        private readonly MagnetoMessageBoxButtonViewModel _buttonCancel;
        private readonly MagnetoMessageBoxButtonViewModel _buttonYes;
        private readonly MagnetoMessageBoxButtonViewModel _buttonNo;
        private readonly ICommand _copyCommand;
        private volatile object _content;
        /// <summary>
        /// Null until a button sets it; OnClosed fills in a fallback if it is still null.
        /// </summary>
        private MessageBoxResult? _result;

        public MagnetoMessageBoxViewModel(
            IViewController controller,
            IMagnetoMessageBoxParameters parameters,
            IMagnetoClipboard clipboard)
        {
            Guard.ArgumentIsNotNull(clipboard, nameof(clipboard));
            Guard.ArgumentIsNotNull(controller, nameof(controller));
            Guard.ArgumentIsNotNull(parameters, nameof(parameters));

            this._controller = controller;
            this._parameters = parameters;
            this._clipboard = clipboard;
            this._valueSource = new TaskCompletionSource<MessageBoxResult>();

            // WithText keeps the first non-empty text, so the caller's label wins and the resource
            // text is used only when none was given; for example, a null ButtonOkText yields
            // Dialog_OK. The WithShowValue calls add up, making this button visible for both OK
            // and OKCancel.
            this._buttonOk = GetButtonBuilder(MessageBoxResult.OK)
                .WithText(this._parameters.ButtonOkText)
                .WithText(ControlsResources.Dialog_OK)
                .WithShowValue(MessageBoxButton.OK)
                .WithShowValue(MessageBoxButton.OKCancel)
                .Build();

            // Cancel is always the cancel button, and it is visible for YesNoCancel and OKCancel.
            this._buttonCancel = GetButtonBuilder(MessageBoxResult.Cancel)
                .WithText(this._parameters.ButtonCancelText)
                .WithText(ControlsResources.Dialog_Cancel)
                .WithShowValue(MessageBoxButton.YesNoCancel)
                .WithShowValue(MessageBoxButton.OKCancel)
                .WithIsCancel(true)
                .Build();

            this._buttonYes = GetButtonBuilder(MessageBoxResult.Yes)
                .WithText(this._parameters.ButtonYesText)
                .WithText(ControlsResources.Dialog_Yes)
                .WithShowValue(MessageBoxButton.YesNoCancel)
                .WithShowValue(MessageBoxButton.YesNo)
                .Build();

            // No is marked cancel only when there is no Cancel button, so Escape then maps to No.
            this._buttonNo = GetButtonBuilder(MessageBoxResult.No)
                .WithText(this._parameters.ButtonNoText)
                .WithText(ControlsResources.Dialog_No)
                .WithShowValue(MessageBoxButton.YesNoCancel)
                .WithShowValue(MessageBoxButton.YesNo)
                .WithIsCancel(this._parameters.Buttons == MessageBoxButton.YesNo)
                .Build();

            this._copyCommand = new DelegateCommand(Copy);

            // Both handlers are removed again in OnClosed, so they fire only until the view
            // closes.
            controller.Closed += OnClosed;
            controller.KeyPressed += OnKeyPressed;
        }

        public MagnetoMessageBoxButtonViewModel ButtonOk => this._buttonOk;

        public MagnetoMessageBoxButtonViewModel ButtonCancel => this._buttonCancel;

        public MagnetoMessageBoxButtonViewModel ButtonNo => this._buttonNo;

        public MagnetoMessageBoxButtonViewModel ButtonYes => this._buttonYes;

        public ICommand CopyCommand => this._copyCommand;

        public string CopyText => Resources.CopyForEmail;

        public MessageBoxImage Image => this._parameters.Image;

        public object Content
        {
            get
            {
                // The content factory runs on the first read and its result is cached. A null
                // result is not cached, so the factory runs again on the next read.
                if (this._content == null)
                {
                    this._content = this._parameters.GetContent();
                }
                return this._content;
            }
        }

        public string Caption => this._parameters.Caption;

        public Visibility CaptionVisibility => !string.IsNullOrEmpty(this._parameters.Caption)
            ? Visibility.Visible
            : Visibility.Collapsed;

        public Visibility CopyInfoVisibility => this._parameters.WithCopyInfo
            ? Visibility.Visible
            : Visibility.Collapsed;

        public Task<MessageBoxResult> GetResultAsync()
        {
            return this._valueSource.Task;
        }

        public void Close()
        {
            this.CloseProcedure();
        }

        /// <summary>
        /// The result is stored before closing so that OnClosed finds it instead of applying the
        /// fallback.
        /// </summary>
        private void SetResult(MessageBoxResult result)
        {
            this._result = result;
            this.CloseProcedure();
        }

        private void CloseProcedure()
        {
            // When the controller is also a component with an IWindow controller, that window is
            // closed; otherwise the controller itself is closed.
            var component = this._controller as BrariVan.Shell.Core.Modularity.IUiComponent;
            if (component != null && component.TryGetController<IWindow>(out var window))
            {
                window.Close();
                return;
            }

            this._controller.Close();
        }

        private void OnClosed(object sender, EventArgs e)
        {
            this._controller.Closed -= OnClosed;
            this._controller.KeyPressed -= OnKeyPressed;

            if (!this._result.HasValue)
            {
                // Fallback for a close without a button click, such as through Close: Cancel if a
                // Cancel button is shown, else No if a No button is shown, else None. For example,
                // a YesNo box gives No and an OK-only box gives None.
                this._result = this._buttonCancel.Visibility == Visibility.Visible
                    ? MessageBoxResult.Cancel
                    : this._buttonNo.Visibility == Visibility.Visible
                        ? MessageBoxResult.No
                        : MessageBoxResult.None;
            }
            // TrySetResult leaves an already completed task unchanged instead of throwing.
            this._valueSource.TrySetResult(this._result.Value);
        }

        private void OnKeyPressed(object sender, KeyPressedEventArgs e)
        {
            // Modifiers must equal Control exactly, so Ctrl+Shift+C does not copy.
            if (e.Key == Key.C && e.Modifiers == ModifierKeys.Control)
            {
                this.Copy();
            }
        }

        private void Copy()
        {
            // The text has a prefixed section for the title, the caption and the content; each is
            // skipped when empty and followed by a blank line. The visible button labels come last
            // on one line.
            var stringBuilder = new StringBuilder();

            var title = this._controller.Title;
            if (!string.IsNullOrEmpty(title))
            {
                stringBuilder.AppendLine(Resources.MessageBoxTitlePrefix);
                stringBuilder.AppendLine(title);
                stringBuilder.AppendLine();
            }

            if (!string.IsNullOrEmpty(this.Caption))
            {
                stringBuilder.AppendLine(Resources.MessageBoxCaptionPrefix);
                stringBuilder.AppendLine(this.Caption);
                stringBuilder.AppendLine();
            }

            // Reading Content here runs the content factory if it has not yet produced a value;
            // non-string content is copied as its ToString text.
            var content = this.Content?.ToString();
            if (!string.IsNullOrEmpty(content))
            {
                stringBuilder.AppendLine(Resources.MessageBoxContentPrefix);
                stringBuilder.AppendLine(content);
                stringBuilder.AppendLine();
            }

            this.AppendButtons(stringBuilder);

            this._clipboard.SetText(stringBuilder.ToString());
        }

        private void AppendButtons(StringBuilder stringBuilder)
        {
            // Buttons are listed in the fixed order OK, Yes, No, Cancel, each followed by a space,
            // so a YesNoCancel box gives "[Yes] [No] [Cancel] ".
            foreach (var button in new[] {this._buttonOk, this._buttonYes, this._buttonNo, this._buttonCancel})
            {
                if (button.Visibility == Visibility.Visible)
                {
                    stringBuilder.AppendFormat("[{0}] ", button.Text);
                }
            }
        }

        private MagnetoMessageBoxButtonViewModelBuilder GetButtonBuilder(MessageBoxResult result)
        {
            return new MagnetoMessageBoxButtonViewModelBuilder(this, result);
        }

        /// <summary>
        /// Collects one button's settings against the owner's parameters. Visibility and cancel
        /// flags are combined with OR, so repeated calls can only turn a flag on.
        /// </summary>
        private sealed class MagnetoMessageBoxButtonViewModelBuilder
        {
            private readonly MessageBoxResult _result;
            private readonly MagnetoMessageBoxViewModel _owner;
            private string _text;
            private bool _isVisible;
            private bool _isCancel;

            public MagnetoMessageBoxButtonViewModelBuilder(MagnetoMessageBoxViewModel owner, MessageBoxResult result)
            {
                this._owner = owner;
                this._result = result;
            }

            /// <summary>
            /// The first call will save specified text.
            /// </summary>
            public MagnetoMessageBoxButtonViewModelBuilder WithText(string text)
            {
                // Null or empty text does not count as set, so a later call can still supply it.
                if (string.IsNullOrEmpty(this._text))
                {
                    this._text = text;
                }
                return this;
            }

            public MagnetoMessageBoxButtonViewModelBuilder WithShowValue(MessageBoxButton showValue)
            {
                this._isVisible |= (showValue == this._owner._parameters.Buttons);
                return this;
            }

            public MagnetoMessageBoxButtonViewModelBuilder WithOppositeResult(MessageBoxResult oppositeResult)
            {
                this._isCancel |= (oppositeResult == this._owner._parameters.DefaultResult);
                return this;
            }

            public MagnetoMessageBoxButtonViewModelBuilder WithIsCancel(bool isCancel)
            {
                this._isCancel |= isCancel;
                return this;
            }

            [Pure]
            public MagnetoMessageBoxButtonViewModel Build()
            {
                // The command sets this button's result on the owner, which closes the box. A
                // button is the default when its result equals DefaultResult; with the builder's
                // fallback, a YesNo box without an explicit default makes Yes the default.
                return new MagnetoMessageBoxButtonViewModel(
                    command: new DelegateCommand(() => this._owner.SetResult(this._result)),
                    text: this._text,
                    isVisible: this._isVisible,
                    isDefault: this._result == this._owner._parameters.DefaultResult,
                    isCancel: this._isCancel);
            }
        }
    }
}
