using System;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Media;
using BrariVan.Common;
using BrariVan.Common.Commands;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.Magneto.UI.Menu.Components;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Contracts.Modularity.Controllers.Menu;

namespace GarlaTro.Magneto.UI.Menu.Models
{
    /// <summary>
    /// A menu element read either from a menu component (whose parts it follows) or from a
    /// descriptor that code added to the menu.
    /// </summary>
    internal abstract class BaseMenuItemModel : IBaseMenuItemModel
    {
        private readonly IUiComponent _component;
        private readonly MenuElementDescriptor _descriptor;

        protected BaseMenuItemModel(IUiComponent component)
        {
            Guard.ArgumentIsNotNull(component, "component");
            _component = component;
        }

        protected BaseMenuItemModel(MenuElementDescriptor descriptor)
        {
            Guard.ArgumentIsNotNull(descriptor, "descriptor");
            _descriptor = descriptor;
        }

        protected IUiComponent Component => _component;

        protected MenuElementDescriptor Descriptor => _descriptor;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { if (_descriptor != null) _descriptor.PropertyChanged += value; }
            remove { if (_descriptor != null) _descriptor.PropertyChanged -= value; }
        }

        public event EventHandler<PropertyChangedEventArgs<string>> TitleChanged
        {
            add { if (_component != null) ((ITitleComponentPart)_component).TitleChanged += value; }
            remove { if (_component != null) ((ITitleComponentPart)_component).TitleChanged -= value; }
        }

        public event EventHandler Destroyed
        {
            add { if (_component != null) _component.Destroyed += value; }
            remove { if (_component != null) _component.Destroyed -= value; }
        }

        public bool IsDestroyed => _component != null && _component.IsDestroyed;

        public string Title => _component != null ? ((ITitleComponentPart)_component).Title : _descriptor.Title;

        public object Icon => _component != null ? ((IIconComponentPart)_component).Icon : _descriptor.Icon;

        public object ToolTip => _component != null ? ((IToolTipComponentPart)_component).ToolTip : null;

        public IBaseMenuItemModel UpdateTitle(string title)
        {
            if (_component != null)
            {
                ((ITitleComponentPart)_component).Title = title;
            }
            else
            {
                _descriptor.Title = title;
            }
            return this;
        }

        public IBaseMenuItemModel UpdateIcon(object icon)
        {
            if (_component != null)
            {
                ((IIconComponentPart)_component).Icon = (ImageSource)icon;
            }
            else
            {
                _descriptor.Icon = icon;
            }
            return this;
        }
    }

    internal sealed class CommandMenuItemModel : BaseMenuItemModel, ICommandMenuItemModel
    {
        public CommandMenuItemModel(IMagnetoMenuCommandComponent component) : base(component)
        {
        }

        public CommandMenuItemModel(CommandMenuElementDescriptor descriptor) : base(descriptor)
        {
        }

        public ICommand Command => Component != null
            ? ((ICommandComponentPart)Component).Command
            : ((CommandMenuElementDescriptor)Descriptor).Command;

        /// <summary>
        /// A component's command part takes only its own command type; any other command gives a
        /// model of its own with the element's key, title and icon.
        /// </summary>
        public ICommandMenuItemModel UpdateCommand(ICommand command)
        {
            if (Component == null)
            {
                ((CommandMenuElementDescriptor)Descriptor).Command = command;
                return this;
            }
            var executeNotifyCommand = command as IExecuteNotifyCommand;
            if (executeNotifyCommand != null)
            {
                ((ICommandComponentPart)Component).Command = executeNotifyCommand;
                return this;
            }
            return new CommandMenuItemModel(new CommandMenuElementDescriptor
                                            {
                                                Key = Component.ComponentKey,
                                                Title = Title,
                                                Icon = Icon,
                                                Command = command
                                            });
        }
    }

    internal sealed class SubMenuItemModel : BaseMenuItemModel, ISubMenuItemModel
    {
        public SubMenuItemModel(IMagnetoMenuRegionComponent component) : base(component)
        {
        }

        public SubMenuItemModel(SubMenuElementDescriptor descriptor) : base(descriptor)
        {
        }
    }

    internal sealed class SeparatorMenuItemModel : BaseMenuItemModel, ISeparatorMenuItemModel
    {
        public SeparatorMenuItemModel(IMagnetoMenuRegionComponent component) : base(component)
        {
        }

        public SeparatorMenuItemModel(SeparatorMenuElementDescriptor descriptor) : base(descriptor)
        {
        }
    }
}
