using BrariVan.Common;
using BrariVan.Common.Extensions;
using System;
using System.Linq;
using System.Threading.Tasks;
using GarlaTro.Magneto.Ambassador.Contracts;
using GarlaTro.Magneto.MissionControl.Contracts;
using GarlaTro.Magneto.MissionControl.UI.Components;

namespace GarlaTro.Magneto.MissionControl.UI
{
    /// <summary>
    /// Represents a subject for UI component repository observers, allowing observers to subscribe and receive notifications about UI component events, such as opening and closing of UI components.
    /// </summary>
    internal sealed class UiComponentRepositoryObserverSubject
        : BaseConnectableObservableSubject<IUiComponentRepositoryObserver>,
          IUiComponentRepositoryObserver
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UiComponentRepositoryObserverSubject"/> class with the specified task factory.
        /// </summary>
        /// <param name="taskFactory">The task factory to use for executing asynchronous operations.</param>
        /// <exception cref="ArgumentNullException">Thrown when the <paramref name="taskFactory"/> is null.</exception>
        public UiComponentRepositoryObserverSubject(TaskFactory taskFactory)
            : base(taskFactory)
        {
            // Checked again here even though the base constructor already received the factory.
            // This keeps the documented ArgumentNullException tied to this type's parameter name.
            Guard.ArgumentIsNotNull(taskFactory, nameof(taskFactory));
        }

        /// <inheritdoc />
        public Task<bool> OnOpenWindow(IComponent component, IAmbassadorWindowComponentDescriptor descriptor)
        {
            Guard.ArgumentIsNotNull(component, nameof(component));
            Guard.ArgumentIsNotNull(descriptor, nameof(descriptor));

            // Every observer is asked, and the result is true if at least one observer returns
            // true. False is the value used when there is nothing to combine, so with no observers
            // the window open is reported as not handled.
            return ExecuteAsync((observer) => observer.OnOpenWindow(component, descriptor), false, (values) => values.Any(x => x));
        }
        /// <inheritdoc />
        public Task OnOpenComponent(IComponent component, DesktopShellOpenReason reason)
        {
            Guard.ArgumentIsNotNull(component, nameof(component));

            // Fans out to all observers. Null checks run before the call, so a null component
            // fails at once on the caller's thread rather than inside an observer task.
            return ExecuteAsync((observer) => observer.OnOpenComponent(component, reason));
        }
        /// <inheritdoc />
        public Task OnCloseComponent(IComponent component, DesktopShellCloseReason reason)
        {
            Guard.ArgumentIsNotNull(component, nameof(component));

            // Mirrors OnOpenComponent. The close reason is passed to every observer unchanged.
            return ExecuteAsync((observer) => observer.OnCloseComponent(component, reason));
        }
    }
}
