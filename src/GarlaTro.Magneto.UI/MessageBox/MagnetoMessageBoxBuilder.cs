/*
 * Collects message box settings through fluent With* calls, each of which stores a value in a
 * field and returns the same builder; Build then turns those settings into a shell component.
 * Build configures a modal, size-to-content ViewBuilder whose content is declared through the view
 * model factory. It takes a snapshot of the current settings as a new MagnetoMessageBoxParameters
 * attached as child metadata, and places the component in the owner's region or the desktop
 * region. The metadata is wrapped in a UiFactoryAdapter and given to the message box factory,
 * which yields the IMessageBox. Calls made after Build change only the builder, not boxes already
 * built.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using BrariVan.Common;
using BrariVan.Shell.Contracts;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Builders;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.UI.Modularity;

namespace GarlaTro.Magneto.UI.MessageBox
{
    /// <inheritdoc />
    internal sealed class MagnetoMessageBoxBuilder : IMessageBoxBuilder
    {
        private readonly IUiConstructor _constructor;
        private readonly IFactory<IViewController, IMagnetoMessageBoxParameters, IMagnetoMessageBoxViewModel> _viewModelFactory;
        private readonly IFactory<IUiFactory<IMagnetoMessageBoxViewModel>, IMessageBox> _messageBoxFactory;
        private readonly TaskScheduler _backgroundTaskScheduler;
        /// <summary>
        /// An empty key makes Build place the box in DesktopRegionBuilder.Key instead of under an
        /// owner.
        /// </summary>
        private UiKey _ownerKey;
        private string _title;
        private string _caption;
        /// <summary>
        /// Stays null unless a WithContent overload is called; a later WithContent call replaces
        /// the earlier one, whichever overload is used.
        /// </summary>
        private Func<object> _contentFactory;
        private Action<MessageBoxResult> _callback;
        private MessageBoxImage _image;
        /// <summary>
        /// Null means no explicit default; GetDefaultResult then derives one from _buttons.
        /// </summary>
        private MessageBoxResult? _defaultResult;
        private bool _isTopMost;
        private string _buttonOkText;
        private string _buttonYesText;
        private string _buttonCancelText;
        private string _buttonNoText;
        /// <summary>
        /// Left unset, this is the enum's zero value, MessageBoxButton.OK, so the box shows only an
        /// OK button and the default result becomes OK.
        /// </summary>
        private MessageBoxButton _buttons;
        /// <summary>
        /// On by default and turned off only by WithoutCopyInfo; it is passed on as WithCopyInfo,
        /// which drives the view model's CopyInfoVisibility.
        /// </summary>
        private bool _showCopyInfo = true;

        /// <summary>
        /// Shared by every builder and every Build call, unlike the component key, which Build
        /// creates fresh each time.
        /// </summary>
        private static readonly UiKey MessageBoxFactoryKey = UiKey.Create();
        private static readonly ResourceKey WarningTriangleIconKey = new ComponentResourceKey(typeof(MagnetoMessageBoxBuilder), "WarningTriangleIcon");
        private static readonly ResourceKey CheckmarkCircleIconGreenKey = new ComponentResourceKey(typeof(MagnetoMessageBoxBuilder), "CheckmarkCircleIconGreen");
        private static readonly ResourceKey ContextHelpIconKey = new ComponentResourceKey(typeof(MagnetoMessageBoxBuilder), "ContextHelpIcon");
        private static readonly ResourceKey ErrorTriangleIconKey = new ComponentResourceKey(typeof(MagnetoMessageBoxBuilder), "ErrorTriangleIcon");

        public MagnetoMessageBoxBuilder(
            IUiConstructor constructor,
            IFactory<IViewController, IMagnetoMessageBoxParameters, IMagnetoMessageBoxViewModel> viewModelFactory,
            IFactory<IUiFactory<IMagnetoMessageBoxViewModel>, IMessageBox> messageBoxFactory,
            TaskScheduler backgroundTaskScheduler)
        {
            Guard.ArgumentIsNotNull(constructor, nameof(constructor));
            Guard.ArgumentIsNotNull(messageBoxFactory, nameof(messageBoxFactory));
            Guard.ArgumentIsNotNull(viewModelFactory, nameof(viewModelFactory));
            Guard.ArgumentIsNotNull(backgroundTaskScheduler, nameof(backgroundTaskScheduler));
            this._constructor = constructor;
            this._messageBoxFactory = messageBoxFactory;
            this._backgroundTaskScheduler = backgroundTaskScheduler;
            this._viewModelFactory = viewModelFactory;
        }

        /// <inheritdoc/>
        public IMessageBoxBuilder WithOwner(UiKey ownerKey)
        {
            this._ownerKey = ownerKey;
            return this;
        }

        /// <inheritdoc/>
        public IMessageBoxBuilder WithTitle(string title)
        {
            Guard.ArgumentIsNotNull(title, nameof(title));
            this._title = title;
            return this;
        }

        /// <inheritdoc/>
        public IMessageBoxBuilder WithCaption(string caption)
        {
            Guard.ArgumentIsNotNull(caption, nameof(caption));
            this._caption = caption;
            return this;
        }

        /// <inheritdoc/>
        public IMessageBoxBuilder WithContent(object content)
        {
            Guard.ArgumentIsNotNull(content, nameof(content));
            // The factory closes over this one instance, so every GetContent call on the built
            // parameters returns the same object.
            this._contentFactory = () => content;
            return this;
        }

        /// <inheritdoc/>
        public IMessageBoxBuilder WithContent(Func<object> contentFactory)
        {
            Guard.ArgumentIsNotNull(contentFactory, nameof(contentFactory));
            this._contentFactory = contentFactory;
            return this;
        }

        /// <inheritdoc/>
        public IMessageBoxBuilder WithButtons(MessageBoxButton buttons)
        {
            this._buttons = buttons;
            return this;
        }

        /// <inheritdoc/>
        public IMessageBoxBuilder WithIcon(MessageBoxImage image)
        {
            this._image = image;
            return this;
        }

        /// <inheritdoc/>
        public IMessageBoxBuilder WithDefaultResult(MessageBoxResult defaultResult)
        {
            this._defaultResult = defaultResult;
            return this;
        }

        /// <inheritdoc/>
        public IMessageBoxBuilder AsTopmost()
        {
            this._isTopMost = true;
            return this;
        }

        /// <inheritdoc/>
        public IMessageBoxBuilder ShowInTaskBar()
        {
            return this;
        }

        /// <inheritdoc/>
        public IMessageBoxBuilder WithYesButtonText(string text)
        {
            Guard.ArgumentIsNotNull(text, nameof(text));
            this._buttonYesText = text;
            return this;
        }

        /// <inheritdoc/>
        public IMessageBoxBuilder WithNoButtonText(string text)
        {
            Guard.ArgumentIsNotNull(text, nameof(text));
            this._buttonNoText = text;
            return this;
        }

        /// <inheritdoc/>
        public IMessageBoxBuilder WithOkButtonText(string text)
        {
            Guard.ArgumentIsNotNull(text, nameof(text));
            this._buttonOkText = text;
            return this;
        }

        /// <inheritdoc/>
        public IMessageBoxBuilder WithCancelButtonText(string text)
        {
            Guard.ArgumentIsNotNull(text, nameof(text));
            this._buttonCancelText = text;
            return this;
        }

        /// <inheritdoc/>
        public IMessageBoxBuilder WithCallback(Action<MessageBoxResult> callback)
        {
            Guard.ArgumentIsNotNull(callback, nameof(callback));
            this._callback = callback;
            return this;
        }

        /// <inheritdoc/>
        public IMessageBoxBuilder WithoutCopyInfo()
        {
            this._showCopyInfo = false;
            return this;
        }

        /// <inheritdoc />
        public IMessageBox Build()
        {
            // No shell view buttons are added, because the dialog's choices come from the OK, Yes,
            // No and Cancel button models of MagnetoMessageBoxViewModel. The content is declared
            // with the view model factory, whose type maps a view controller and the message box
            // parameters to the view model.
            var builder = new ViewBuilder()
                .ClearApplicabilityContexts()
                .WithMinimumSize(350, 50)
                .WithButtons(ViewButtons.None)
                .WithSizeMode(SizingMode.SizeToContent)
                .WithStyle(ViewStyle.FixedToolWindow)
                .AsFactory(MessageBoxFactoryKey)
                .WithComponentKey(UiKey.Create())
                .WithContent<IMagnetoMessageBoxParameters, IMagnetoMessageBoxViewModel>(
                    new ValuePrerequisite<IFactory<IViewController, IMagnetoMessageBoxParameters, IMagnetoMessageBoxViewModel>>(_viewModelFactory))
                .AsModal();

            // A null or empty title is not applied to the view at all.
            if (!string.IsNullOrEmpty(this._title))
            {
                builder.WithTitle(this._title);
            }
            if (this._isTopMost)
            {
                builder.AsTopmost();
            }

            // The parameters are built now from the current field values, so they form a snapshot
            // for this one box.
            var parametersMetadata = new ParameterValueMetadata(this.CreateMessageBoxParameters());
            var region = this._ownerKey.IsEmpty
                ? DesktopRegionBuilder.Key
                : this._ownerKey;
            // The built metadata is given the chosen region and gets the parameters as a child
            // entry, which is how the view model receives them.
            var componentMetadata = builder.Build().CloneWithRegion(region).CloneWithChild(parametersMetadata);
            var uiFactory = new UiFactoryAdapter<IMagnetoMessageBoxViewModel>(this._constructor, componentMetadata, (GarlaTro.Core.Metadata.MetadataOrder)0, this._backgroundTaskScheduler);

            // Each Build call creates a new adapter and a new message box, so one builder can
            // produce several boxes, each with its own component key.
            return this._messageBoxFactory.Create(uiFactory);
        }

        private IMagnetoMessageBoxParameters CreateMessageBoxParameters()
        {
            return new MagnetoMessageBoxParameters
                {
                    Caption = this._caption,
                    Image = this._image,
                    ButtonOkText = this._buttonOkText,
                    ButtonYesText = this._buttonYesText,
                    ButtonNoText = this._buttonNoText,
                    ButtonCancelText = this._buttonCancelText,
                    Buttons = this._buttons,
                    DefaultResult = GetDefaultResult(),
                    WithCopyInfo = this._showCopyInfo,
                }
                .WithContent(this._contentFactory)
                .WithCallback(this._callback);
        }

        /// <summary>
        /// An explicit WithDefaultResult value always wins. Otherwise Yes is chosen for YesNo and
        /// YesNoCancel, and OK for every other button set: WithButtons(YesNoCancel) alone gives
        /// Yes, while OKCancel gives OK. The view model marks the button whose result equals this
        /// value as the default button.
        /// </summary>
        private MessageBoxResult GetDefaultResult()
        {
            if (this._defaultResult.HasValue)
            {
                return this._defaultResult.Value;
            }

            switch (this._buttons)
            {
                case MessageBoxButton.YesNoCancel:
                case MessageBoxButton.YesNo:
                    return MessageBoxResult.Yes;

                default:
                    return MessageBoxResult.OK;
            }
        }
    }
}
