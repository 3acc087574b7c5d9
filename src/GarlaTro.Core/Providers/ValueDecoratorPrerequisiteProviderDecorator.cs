/*
 * Passes values from the inner provider through a value decorator before returning them. The
 * synchronous path decorates on the calling thread. The async path captures the caller's
 * instance-context scope, waits for the inner task, and decorates on the background scheduler
 * inside that scope.
 */
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using GarlaTro.Contracts.InstanceContexts;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Core.Providers
{
    internal sealed class ValueDecoratorPrerequisiteProviderDecorator<TPrerequisite> : BasePrerequisiteProviderDecorator
    {
        private readonly IInstanceContextFactory _contextFactory;

        private readonly IValueDecorator<TPrerequisite> _valueDecorator;

        private readonly TaskScheduler _backgroundTaskScheduler;

        public ValueDecoratorPrerequisiteProviderDecorator(IPrerequisiteProviderDecorator inner, IInstanceContextFactory contextFactory, IValueDecorator<TPrerequisite> valueDecorator, System.Threading.Tasks.TaskScheduler backgroundTaskScheduler)
            : base(inner)
        {
            Guard.ArgumentIsNotNull(contextFactory, "contextFactory", null);
            Guard.ArgumentIsNotNull(valueDecorator, "valueDecorator", null);
            _contextFactory = contextFactory;
            _valueDecorator = valueDecorator;
            _backgroundTaskScheduler = backgroundTaskScheduler;
        }

        public override T GetValue<T>(BasePrerequisite prerequisite)
        {
            T value = Inner.GetValue<T>(prerequisite);
            // The cast through object succeeds only when the decorator also implements
            // IValueDecorator<T> for the requested T, for example when T equals TPrerequisite;
            // otherwise it throws InvalidCastException.
            return ((IValueDecorator<T>)(object)_valueDecorator).Decorate(value);
        }

        public override Task<T> GetValueAsync<T>(BasePrerequisite prerequisite)
        {
            IInstanceContextScope scope = _contextFactory.CaptureScope();
            // task.Result rethrows a faulted or canceled inner task's error inside the
            // continuation, so such values are never decorated.
            return Inner.GetValueAsync<T>(prerequisite).ContinueSynchronouslyWith((Task<T> task) => DecorateAsync(task.Result, scope), _backgroundTaskScheduler);
        }

        private T DecorateAsync<T>(T value, IInstanceContextScope scope)
        {
            IValueDecorator<T> valueDecorator = (IValueDecorator<T>)(object)_valueDecorator;
            using (scope.BeginScope())
            {
                return valueDecorator.Decorate(value);
            }
        }
    }
}
