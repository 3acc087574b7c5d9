using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Modularity.Components;
using GarlaTro.UI.Modularity.ComponentParts;
using BrariVan.Common.Commands;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Contracts.Modularity.Metadata;

namespace GarlaTro.Magneto.UI.Menu.Components
{
    /// <summary>
    /// Represents class of menu command component
    /// </summary>
    internal sealed class MagnetoMenuCommandComponent : BaseCommandComponent, IMagnetoMenuCommandComponent, IMagnetoMenuItemComponent
                                                        
    {
        /// <summary>
        /// Represents component title part
        /// </summary>
        private readonly ITitleComponentPart _titlePart;

        /// <summary>
        /// Represents icon element menu
        /// </summary>
        private volatile ImageSource _icon;

        /// <summary>
        /// Represents link factory element of menu
        /// </summary>
        private volatile IUiFactory _linkedComponentFactory;

        /// <summary>
        /// Represents tip property of menu element
        /// </summary>
        private volatile object _tooltip;

        /// <summary>
        /// Represents template tip of menu element
        /// </summary>
        private volatile DataTemplate _tooltipTemplate;

        /// <summary>
        /// Represents property for whatch press menu element
        /// </summary>
        private volatile InputGesture _inputGesture;

        /// <summary>
        /// Represents command property of menu element
        /// </summary>
        private volatile IExecuteNotifyCommand _command;

        /// <summary>
        /// <inheritdoc cref="BaseCommandComponent.BaseCommandComponent" />
        /// </summary>
        public MagnetoMenuCommandComponent(UiKey componentKey, UiKey regionKey)
            : base(componentKey, regionKey, null)
        {
            // The title part is the only part held separately; the other parts are implemented by
            // this class and exposed as this.
            _titlePart = new TitleComponentPart();
        }

        /// <summary>
        /// <inheritdoc cref="IMagnetoMenuCommandComponent.LinkedComponentFactory"/>
        /// </summary>
        public IUiFactory LinkedComponentFactory
        {
            get { return _linkedComponentFactory; }
            set
            {
                // Every setter checks the frozen state first, so values can only change while the
                // component is being built.
                ValidateIsFrozen();
                // Fields are volatile because the build steps may set them from background tasks
                // while readers run on other threads.
                _linkedComponentFactory = value;
            }
        }

        #region IToolTipComponentPart       

        /// <summary>
        /// <inheritdoc cref="IToolTipComponentPart.ToolTip"/>
        /// </summary>
        object IToolTipComponentPart.ToolTip
        {
            get { return _tooltip; }
            set
            {
                ValidateIsFrozen();
                _tooltip = value;
            }
        }

        /// <summary>
        /// <inheritdoc cref="IToolTipComponentPart.ToolTipTemplate"/>
        /// </summary>
        DataTemplate IToolTipComponentPart.ToolTipTemplate
        {
            get { return _tooltipTemplate; }
            set
            {
                ValidateIsFrozen();
                _tooltipTemplate = value;
            }
        }

        #endregion

        #region IIconComponentPart

        /// <summary>
        /// <inheritdoc cref="IIconComponentPart.Icon"/>
        /// </summary>
        ImageSource IIconComponentPart.Icon
        {
            get { return _icon; }
            set
            {
                ValidateIsFrozen();
                _icon = value;
            }
        }

        #endregion

        #region IInputGestureComponentPart

        /// <summary>
        /// <inheritdoc cref="IInputGestureComponentPart.InputGesture"/>
        /// </summary>
        InputGesture IInputGestureComponentPart.InputGesture
        {
            get { return _inputGesture; }
            set
            {
                ValidateIsFrozen();
                _inputGesture = value;
            }
        }

        #endregion

        #region ICommandComponentPart

        /// <summary>
        /// <inheritdoc cref="ICommandComponentPart.Command" />
        /// </summary>
        IExecuteNotifyCommand ICommandComponentPart.Command
        {
            get { return _command; }
            set
            {
                ValidateIsFrozen();
                _command = value;
            }
        }


        #endregion

        #region Overrides of BaseCommandComponent

        /// <summary>
        /// <inheritdoc cref="BaseCommandComponent.TitlePart" />
        /// </summary>
        public override ITitleComponentPart TitlePart
        {
            get { return _titlePart; }
        }

        /// <summary>
        /// <inheritdoc cref="BaseCommandComponent"/>
        /// </summary>
        public override IInputGestureComponentPart InputGesturePart
        {
            // These part properties return this, so callers reach the explicit interface members
            // through them.
            get { return this; }
        }

        /// <summary>
        /// <inheritdoc cref="BaseCommandComponent"/>
        /// </summary>
        public override IIconComponentPart IconPart
        {
            get { return this; }
        }

        /// <summary>
        /// <inheritdoc cref="BaseCommandComponent"/>
        /// </summary>
        public override IToolTipComponentPart ToolTipPart
        {
            get { return this; }
        }

        /// <summary>
        /// <inheritdoc cref="BaseCommandComponent"/>
        /// </summary>
        public override ISelectionComponentPart SelectionPart
        {
            // Menu commands have no selection state, so a no-op shared instance is returned.
            get { return NopSelectionComponentPart.Instance; }
        }

        /// <summary>
        /// <inheritdoc cref="BaseCommandComponent"/>
        /// </summary>
        public override ICommandComponentPart CommandPart
        {
            get { return this; }
        }

        #endregion
    }
}
