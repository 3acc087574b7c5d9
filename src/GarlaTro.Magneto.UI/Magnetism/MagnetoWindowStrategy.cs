/*
 * Applies magnetism to a window as the window strategy pipeline processes it. A window qualifies
 * when its component is an IMagnetoWindowComponent with group moving enabled. It then gets its own
 * controller, which is subscribed to that window's messages. After that the window is registered
 * with the group repository and joined to its stored group if it carries one.
 */
using BrariVan.Common;
using System;
using GarlaTro.Magneto.UI.Windows;
using GarlaTro.UI.Contracts.Modularity.Controllers;
using GarlaTro.UI.Windows.Strategies;

namespace GarlaTro.Magneto.UI.Magnetism
{
    internal sealed class MagnetoWindowStrategy : IWindowStrategy
    {
        private readonly IWindowMessageSubscriber _subscriber;
        private readonly IWindowGroupRepository _repository;
        private readonly IFactory<IMagnetoWindowComponent, IWindowMagnetismController> _controllerFactory;


        public MagnetoWindowStrategy(IWindowGroupRepository repository,
                                     IWindowMessageSubscriber subscriber,
                                     IFactory<IMagnetoWindowComponent, IWindowMagnetismController> controllerFactory)
        {
            Guard.ArgumentIsNotNull(repository, "repository");
            Guard.ArgumentIsNotNull(subscriber, "subscriber");
            Guard.ArgumentIsNotNull(controllerFactory, "controllerFactory");


            _repository = repository;
            _subscriber = subscriber;
            _controllerFactory = controllerFactory;
        }


        public void Apply(WindowStrategyContext context)
        {
            Guard.ArgumentIsNotNull(context, "context");

            IMagnetoWindowComponent component;
            // Any other window, or one with group moving turned off, is left untouched: it gets no
            // controller, no subscription and no registration.
            if ((context.ComponentController.TryGetController(out component)) && (component.IsGroupMovingEnabled))
            {
                var controller = _controllerFactory.Create(component);
                _subscriber.Subscribe(component.WindowHandle, controller);
                // Guid.Empty means the window belongs to no group, so it is only registered. A
                // non-empty id registers the window under that id and then groups it.
                if (component.GroupId != Guid.Empty)
                {
                    _repository.Register(component.WindowHandle, component.GroupId);
                    _repository.Group(component.WindowHandle);
                }
                else
                {
                    _repository.Register(component.WindowHandle);
                }
            }
        }
    }
}
