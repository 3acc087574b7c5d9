/*
 * Collects a prerequisite provider's configuration through chained calls that each return this
 * same builder, then turns it into a PrerequisiteProviderMetadata in Build. Required prerequisites
 * come from three sources: an explicit set, the scheduler prerequisite in push model, and whatever
 * a RequiredPrerequisiteReader records when the context factory is run against it once at build
 * time. Provided prerequisites fall back to the default set only when no explicit one was added.
 * The resulting instance delegate chains the context factory into the instance factory. Clone
 * rebuilds the collections so derived builders can add entries without changing this one, while
 * delegates, flags and the expression are shared by reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BrariVan.Common;
using GarlaTro.Contracts.Context;
using GarlaTro.Contracts.InstanceContexts;
using GarlaTro.Contracts.Metadata;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Contracts.Builders
{
    public sealed class PrerequisiteProviderMetadataBuilder : IPrerequisiteProviderMetadataBuilder
    {
        #region Private fields

        /// <summary>
        /// Explicit required prerequisites; in Build they are added into the set the reader
        /// collected, so both sources end up in one collection.
        /// </summary>
        private HashSet<RequiredPrerequisite> _requiredPrerequisites;
        private HashSet<BasePrerequisite> _providedPrerequisites;
        /// <summary>
        /// Consulted only when _providedPrerequisites is empty, both for the metadata in Build and
        /// for the name in BuildName.
        /// </summary>
        private HashSet<BasePrerequisite> _defaultProvidedPrerequisites;
        /// <summary>
        /// Created lazily by the first WithMetadataContext call and otherwise left null, which
        /// Clone and GetMetadataContext both check for.
        /// </summary>
        private Stack<BaseMetadataContext> _contexts;
        /// <summary>
        /// Identity defaults: with neither WithContext nor WithInstance called, the built instance
        /// delegate returns the callback context it receives.
        /// </summary>
        private static readonly Func<IPrerequisiteCallbackContext, object> DefaultContextFactory = value => value;
        private static readonly Func<object, object> DefaultInstanceFactory = value => value;
        private Prerequisite<TaskScheduler> _schedulerPrerequisite;
        /// <summary>
        /// Stays null until Requires is called; Build then substitutes TruePrerequisite.Value.
        /// </summary>
        private BasePrerequisiteExpression _requiredExpression;
        private Func<IPrerequisiteCallbackContext, object> _contextFactory;
        private Func<object, object> _instanceFactory;
        /// <summary>
        /// Read only by BuildName, where it takes priority over the prerequisite-based names.
        /// </summary>
        private Type _instanceType;
        /// <summary>
        /// Key given to the per-resolve and disposal contexts; it is read in GetMetadataContext
        /// during Build, so it can be set before or after the flags.
        /// </summary>
        private InstanceContextKey _defaultInstanceContextKey;
        private bool _disposingInstanceContext;
        private bool _perResolveInstanceContext;

        #endregion

        public PrerequisiteProviderMetadataBuilder()
        {
            _defaultInstanceContextKey = WellKnownCoreContexts.Container;
            _instanceFactory = DefaultInstanceFactory;
            _contextFactory = DefaultContextFactory;
            _requiredPrerequisites = new HashSet<RequiredPrerequisite>();
            _providedPrerequisites = new HashSet<BasePrerequisite>();
            _defaultProvidedPrerequisites = new HashSet<BasePrerequisite>();
        }

        #region IPrerequisiteProviderMetadataBuilder implementation

        /// <summary>
        /// Repeated calls accumulate with the expression's &amp; operator, so
        /// Requires(a).Requires(b) leaves a &amp; b, while a single call stores the expression as
        /// is.
        /// </summary>
        public IPrerequisiteProviderMetadataBuilder Requires(BasePrerequisiteExpression expression)
        {
            Guard.ArgumentIsNotNull(expression, "expression");

            if (_requiredExpression != null)
            {
                _requiredExpression = _requiredExpression & expression;
            }
            else
            {
                _requiredExpression = expression;
            }

            return this;
        }

        public IPrerequisiteProviderMetadataBuilder WithRequiredPrerequisites(IEnumerable<RequiredPrerequisite> prerequisites)
        {
            // Only the sequence itself is null-checked; its elements are added as they are, and
            // the HashSet drops ones it judges equal.
            Guard.ArgumentIsNotNull(prerequisites, "prerequisites");

            foreach (var prerequisite in prerequisites)
            {
                _requiredPrerequisites.Add(prerequisite);
            }

            return this;
        }

        public IPrerequisiteProviderMetadataBuilder WithProvidedPrerequisite(BasePrerequisite prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");

            _providedPrerequisites.Add(prerequisite);

            return this;
        }

        public IPrerequisiteProviderMetadataBuilder WithDefaultProvidedPrerequisite(BasePrerequisite prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");

            _defaultProvidedPrerequisites.Add(prerequisite);

            return this;
        }

        public IPrerequisiteProviderMetadataBuilder WithScheduler(Prerequisite<TaskScheduler> schedulerPrerequisite)
        {
            Guard.ArgumentIsNotNull(schedulerPrerequisite, "schedulerPrerequisite");

            _schedulerPrerequisite = schedulerPrerequisite;

            return this;
        }

        /// <summary>
        /// Replaces the previous context factory rather than wrapping it. Build also calls it once
        /// with a RequiredPrerequisiteReader and discards the result, so it must accept that
        /// context as well as real callback contexts.
        /// </summary>
        public IPrerequisiteProviderMetadataBuilder WithContext(Func<IPrerequisiteCallbackContext, object> contextFunc)
        {
            Guard.ArgumentIsNotNull(contextFunc, "contextFunc");

            _contextFactory = contextFunc;

            return this;
        }

        /// <summary>
        /// Replaces the current instance factory outright, discarding any wrapping added earlier
        /// with the two-argument overload.
        /// </summary>
        public IPrerequisiteProviderMetadataBuilder WithInstance(Func<object, object> instanceFunc)
        {
            Guard.ArgumentIsNotNull(instanceFunc, "instanceFunc");

            _instanceFactory = instanceFunc;

            return this;
        }

        public IPrerequisiteProviderMetadataBuilder WithInstance(Func<object, Func<object, object>, object> instanceFactory)
        {
            Guard.ArgumentIsNotNull(instanceFactory, "instanceFactory");

            // The current factory is copied into a local so the wrapper calls the factory that
            // existed at this moment; if the lambda read _instanceFactory it would call itself
            // without end. Example: WithInstance(f) then WithInstance((c, next) => g(next(c)))
            // yields c => g(f(c)).
            var currentInstanceFactory = _instanceFactory;
            _instanceFactory = context => instanceFactory(context, currentInstanceFactory);

            return this;
        }

        public IPrerequisiteProviderMetadataBuilder WithInstanceType(Type instanceType)
        {
            Guard.ArgumentIsNotNull(instanceType, "instanceType");

            _instanceType = instanceType;

            return this;
        }

        public IPrerequisiteProviderMetadataBuilder WithMetadataContext(BaseMetadataContext context)
        {
            Guard.ArgumentIsNotNull(context, "context");

            if (_contexts == null)
            {
                _contexts = new Stack<BaseMetadataContext>();
            }

            // Pushed onto a stack, so GetMetadataContext lists the most recently added context
            // first.
            _contexts.Push(context);

            return this;
        }

        /// <summary>
        /// No null check is made here, unlike the other setters.
        /// </summary>
        public IPrerequisiteProviderMetadataBuilder WithDefaultContextKey(InstanceContextKey instanceContextKey)
        {
            _defaultInstanceContextKey = instanceContextKey;

            return this;
        }

        /// <summary>
        /// Once set, this flag cannot be cleared; GetMetadataContext turns it into a
        /// DisposalMetadataContext.
        /// </summary>
        public IPrerequisiteProviderMetadataBuilder WithDisposingInstance()
        {
            _disposingInstanceContext = true;

            return this;
        }

        public IPrerequisiteProviderMetadataBuilder WithPerResolveInstance()
        {
            _perResolveInstanceContext = true;

            return this;
        }

        public IPrerequisiteProviderMetadataBuilder Clone()
        {
            // MemberwiseClone shares the delegates, expression, scheduler, type, key and flags;
            // only the collections below are rebuilt, so adding to the clone leaves this builder's
            // sets untouched.
            var clone = (PrerequisiteProviderMetadataBuilder) MemberwiseClone();

            clone._defaultProvidedPrerequisites = new HashSet<BasePrerequisite>(_defaultProvidedPrerequisites);
            clone._providedPrerequisites = new HashSet<BasePrerequisite>(_providedPrerequisites);
            clone._requiredPrerequisites = new HashSet<RequiredPrerequisite>(_requiredPrerequisites);

            if (_contexts != null)
            {
                // Building a Stack from an enumerable pushes items in enumeration order (top
                // first), so the items are reversed first to keep the original's stack order.
                clone._contexts = new Stack<BaseMetadataContext>(_contexts.Reverse());
            }

            return clone;
        }

        public PrerequisiteProviderMetadata Build()
        {
            // Any explicit provided prerequisite disables the whole default set; for example, one
            // WithProvidedPrerequisite call hides every WithDefaultProvidedPrerequisite entry.
            var providedPrerequisites = _providedPrerequisites.Count != 0 ? _providedPrerequisites : _defaultProvidedPrerequisites;

            var reader = new RequiredPrerequisiteReader();
            // Running the context factory against the reader is how prerequisites it asks for are
            // recorded; its return value is discarded.
            _contextFactory(reader);

            var prerequisiteInstances = reader.RequiredPrerequisites;

            foreach (var prerequisite in _requiredPrerequisites)
            {
                prerequisiteInstances.Add(prerequisite);
            }

            if (_schedulerPrerequisite != null)
            {
                // The scheduler becomes a required prerequisite in push model and is also passed
                // separately to the metadata below.
                prerequisiteInstances.Add(new RequiredPrerequisite(_schedulerPrerequisite, RequiredPrerequisiteOptions.PushModel));
            }

            var requiredPrerequisites =
                new PrerequisiteMetadata(
                    _requiredExpression ?? TruePrerequisite.Value,
                    prerequisiteInstances
                );

            var metadataContext = GetMetadataContext();
            // This builder's contexts are placed ahead of those in the current
            // MetadataContextScope.
            var contextStackInfo = MetadataContextScope.Current.Prepend(metadataContext);
            // Copied into locals so the returned delegate keeps this build's factories even if the
            // builder is reconfigured afterwards.
            var instanceFactory = _instanceFactory;
            var contextFactory = _contextFactory;

            return
                new PrerequisiteProviderMetadata(
                    BuildName(),
                    context =>
                    {
                        // Example with defaults: the callback context passes through both identity
                        // functions unchanged; with WithContext(c => x) and WithInstance(o =>
                        // y(o)) the result is y(x).
                        var middleValue = contextFactory(context);
                        return instanceFactory(middleValue);
                    },
                    requiredPrerequisites,
                    providedPrerequisites,
                    contextStackInfo,
                    _schedulerPrerequisite
                );
        }

        #endregion

        /// <summary>
        /// Order is fixed: the per-resolve context first, then the disposal context, then the
        /// stack's contexts, newest first.
        /// </summary>
        private IEnumerable<BaseMetadataContext> GetMetadataContext()
        {
            var result = new List<BaseMetadataContext>();
            if (_perResolveInstanceContext)
            {
                result.Add(new InstanceResolutionMetadataContext(_defaultInstanceContextKey, InstanceResolutionOptions.PerResolveInstance));
            }

            if (_disposingInstanceContext)
            {
                result.Add(new DisposalMetadataContext(_defaultInstanceContextKey));
            }

            if (_contexts != null)
            {
                result.AddRange(_contexts);
            }

            return result;
        }

        /// <summary>
        /// The name is chosen in order of priority: the formatted instance type, then a lone
        /// provided prerequisite, then a lone default one, and otherwise an empty string. Example:
        /// with no instance type, two provided entries and one default entry, the default entry's
        /// text is used.
        /// </summary>
        private string BuildName()
        {
            if (_instanceType != null)
            {
                return FormatterExtensions.Format(_instanceType);
            }

            if (_providedPrerequisites.Count == 1)
            {
                var prerequisite = _providedPrerequisites.First();
                return prerequisite.ToString();
            }

            if (_defaultProvidedPrerequisites.Count == 1)
            {
                var prerequisite = _defaultProvidedPrerequisites.First();
                return prerequisite.ToString();
            }

            return string.Empty;
        }
    }
}
