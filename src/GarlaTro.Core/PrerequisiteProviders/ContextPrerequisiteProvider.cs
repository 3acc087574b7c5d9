/*
 * Supplies prerequisite values taken from the current instance context. A request for
 * IInstanceContextScope gets a freshly captured scope. Any other prerequisite goes to a nested
 * visitor, which looks up the resolution context named by the prerequisite's key and reads the
 * value from it. GetValue builds a new visitor on each call, so its result field is never shared
 * between lookups.
 */
using GarlaTro.Contracts.InstanceContexts;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.Core.Prerequisites;
using BrariVan.Common;

namespace GarlaTro.Core.PrerequisiteProviders
{
    internal sealed class ContextPrerequisiteProvider : ISyncPrerequisiteProvider<object>
    {
        private readonly IInstanceContextFactory _factory;

        public ContextPrerequisiteProvider(IInstanceContextFactory factory)
        {
            Guard.ArgumentIsNotNull(factory, "factory");

            _factory = factory;
        }

        public object GetValue(IPrerequisite prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");
            
            // Requests for the scope type return here, before any visiting, with a new capture
            // from the factory.
            if (prerequisite.PrerequisiteType == typeof(IInstanceContextScope))
            {
                return _factory.CaptureScope();
            }

            var factory = new ContextPrerequisiteFactory(this);

            // Accept is expected to reach VisitLeave, which sets the result; if it never does,
            // GetResult returns null.
            prerequisite.Accept(factory);
            return factory.GetResult();
        }

        private sealed class ContextPrerequisiteFactory : BasePrerequisiteVisitor
        {
            private readonly ContextPrerequisiteProvider _owner;
            private object _result;

            public ContextPrerequisiteFactory(ContextPrerequisiteProvider owner)
            {
                Guard.ArgumentIsNotNull(owner, "owner");

                _owner = owner;
            }

            public object GetResult()
            {
                return _result;
            }

            public override void VisitLeave<TPrerequisite>(Prerequisite<TPrerequisite> prerequisite)
            {
                Guard.ArgumentIsNotNull(prerequisite, "prerequisite");

                // The cast throws InvalidCastException for any Prerequisite<T> that is not a
                // ContextPrerequisite<T>.
                var casted = (ContextPrerequisite<TPrerequisite>)prerequisite;

                TPrerequisite value;
                IResolutionContext context;
                // The lookup fails when the captured scope has no context for the key, or when
                // that context holds no value for the prerequisite. The || skips TryGet when the
                // first lookup fails.
                if (!_owner._factory.CaptureScope().TryGetContext(casted.Key, out context) || !context.TryGet(prerequisite, out value))
                {
                    throw new System.InvalidOperationException(string.Format("There is no {0} in the current resolution context.", prerequisite));
                }

                _result = value;
            }
        }
    }
}
