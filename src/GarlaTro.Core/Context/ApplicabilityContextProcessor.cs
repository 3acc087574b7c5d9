/*
 * Turns a visited tree of metadata contexts into a list of applicability keys. The visitor sends
 * each named, required and scope context to its own calculator struct. It also collects
 * application, module and provider metadata contexts for the scope calculator. Each calculator
 * keeps only the first decision it sees for a setting, so the order of visits matters.
 * CreateDescriptor reads the calculators' state and must be called after the visits; it gives
 * named keys first, then required, then scope keys.
 */
using System.Collections.Generic;

using GarlaTro.Contracts.Context;

namespace GarlaTro.Core.Context
{
    internal sealed class ApplicabilityContextProcessor : BaseMetadataContextVisitor
    {
        /// <summary>
        /// The calculators are mutable structs in non-readonly fields, so each call changes the
        /// stored value in place. Marking these fields readonly would make every call work on a
        /// copy and lose all state.
        /// </summary>
        private NamedContextCalculator _namedCalculator;
        private RequiredContextCalculator _requiredCalculator;
        private ScopeContextCalculator _scopeCalculator;

        /// <summary>
        /// Reflects only the contexts visited so far. Each call builds a new list, so two calls
        /// with no visits in between give equal contents.
        /// </summary>
        public IEnumerable<ApplicabilityContextKey> CreateDescriptor()
        {
            List<ApplicabilityContextKey> list = new List<ApplicabilityContextKey>();

            _namedCalculator.Fill(list);
            _requiredCalculator.Fill(list);
            _scopeCalculator.Fill(list);

            return list;
        }

        public override void Visit(ScopeApplicabilityContext context)
        {
            _scopeCalculator.Process(context);
        }

        public override void Visit(RequiredApplicabilityContext context)
        {
            _requiredCalculator.Process(context);
        }

        public override void Visit(NamedApplicabilityContext context)
        {
            _namedCalculator.Process(context);
        }

        public override void Visit(ApplicationMetadataContext context)
        {
            _scopeCalculator.AddApplicationContext(context);
        }

        public override void Visit(ModuleMetadataContext context)
        {
            _scopeCalculator.AddModuleContext(context);
        }

        public override void Visit(ProviderMetadataContext context)
        {
            _scopeCalculator.AddProviderContext(context);
        }

        /// <summary>
        /// Builds a Scope key whose name joins kind and source; for example, type "Module" with
        /// source "core" gives "Module - core".
        /// </summary>
        private static ApplicabilityContextKey CreateStructureKey(string type, string value)
        {
            string name = string.Format("{0} - {1}", type, value);
            return new ApplicabilityContextKey(ApplicabilityContextKeyType.Scope, name);
        }

        private struct NamedContextCalculator
        {
            /// <summary>
            /// Names whose first context was an add. The list is created lazily through Set, so an
            /// unused calculator allocates nothing and Fill can skip it.
            /// </summary>
            private HashSet<string> _set;
            /// <summary>
            /// Every name already decided, added or not, so a later context with the same name
            /// cannot change the outcome.
            /// </summary>
            private HashSet<string> _processedSet;
            /// <summary>
            /// Set by a RemoveAll context; after that, every named context is ignored, but names
            /// added earlier stay.
            /// </summary>
            private bool _stopProcessing;

            private HashSet<string> Set
            {
                get
                {
                    if (_set == null)
                    {
                        _set = new HashSet<string>();
                    }

                    return _set;
                }
            }

            private HashSet<string> ProcessedSet
            {
                get
                {
                    if (_processedSet == null)
                    {
                        _processedSet = new HashSet<string>();
                    }

                    return _processedSet;
                }
            }

            /// <summary>
            /// Example: "A" added then "A" removed keeps "A"; "A" removed then "A" added leaves "A"
            /// out; a RemoveAll after "B" was added keeps "B" and drops every name visited later.
            /// </summary>
            public void Process(NamedApplicabilityContext context)
            {
                if (_stopProcessing)
                {
                    return;
                }

                if (context.RemoveAll)
                {
                    _stopProcessing = true;
                }
                else if (ProcessedSet.Add(context.Name) && context.Added)
                {
                    Set.Add(context.Name);
                }
            }

            /// <summary>
            /// Emits one Named key per kept name, in HashSet order, which is not guaranteed to
            /// match visit order.
            /// </summary>
            public void Fill(ICollection<ApplicabilityContextKey> collection)
            {
                if (_set == null)
                {
                    return;
                }

                foreach (string name in _set)
                {
                    collection.Add(new ApplicabilityContextKey(ApplicabilityContextKeyType.Named, name));
                }
            }
        }

        private struct ScopeContextCalculator
        {
            /// <summary>
            /// Null until the first scope context arrives. None after a removed scope matches no
            /// case in Fill, so it yields no scope keys.
            /// </summary>
            private ApplicabilityLevel? _level;

            private List<ApplicationMetadataContext> _applicationMetadataContexts;
            private List<ModuleMetadataContext> _moduleMetadataContexts;
            private List<ProviderMetadataContext> _providerMetadataContexts;

            /// <summary>
            /// The level picks which collected sources become keys: Application adds application,
            /// module and provider keys; Module adds module and provider keys; Provider adds
            /// provider keys only.
            /// </summary>
            public void Fill(ICollection<ApplicabilityContextKey> collection)
            {
                if (!_level.HasValue)
                {
                    return;
                }

                switch (_level.Value)
                {
                    case ApplicabilityLevel.Application:
                        FillStructureKeys(collection);
                        break;

                    case ApplicabilityLevel.Module:
                        FillStructureKeys(collection, false);
                        break;

                    case ApplicabilityLevel.Provider:
                        FillStructureKeys(collection, false, false);
                        break;
                }
            }

            /// <summary>
            /// Metadata contexts are collected whether or not the level is known yet, because Fill
            /// reads them only at the end.
            /// </summary>
            public void AddApplicationContext(ApplicationMetadataContext context)
            {
                if (_applicationMetadataContexts == null)
                {
                    _applicationMetadataContexts = new List<ApplicationMetadataContext>();
                }

                _applicationMetadataContexts.Add(context);
            }

            public void AddModuleContext(ModuleMetadataContext context)
            {
                if (_moduleMetadataContexts == null)
                {
                    _moduleMetadataContexts = new List<ModuleMetadataContext>();
                }

                _moduleMetadataContexts.Add(context);
            }

            public void AddProviderContext(ProviderMetadataContext context)
            {
                if (_providerMetadataContexts == null)
                {
                    _providerMetadataContexts = new List<ProviderMetadataContext>();
                }

                _providerMetadataContexts.Add(context);
            }

            /// <summary>
            /// A removed scope is recorded as None so that later scope contexts cannot set a
            /// level.
            /// </summary>
            public void Process(ScopeApplicabilityContext context)
            {
                // The first scope context wins; every later one, added or removed, is ignored.
                if (_level.HasValue)
                {
                    return;
                }

                if (context.Added)
                {
                    _level = context.Level;
                }
                else
                {
                    _level = ApplicabilityLevel.None;
                }
            }

            /// <summary>
            /// Each flag enables one kind of source. Keys come out grouped as application, then
            /// module, then provider, each group in visit order.
            /// </summary>
            private void FillStructureKeys(
                ICollection<ApplicabilityContextKey> collection,
                bool application = true,
                bool module = true,
                bool provider = true)
            {
                if (application && _applicationMetadataContexts != null)
                {
                    foreach (ApplicationMetadataContext context in _applicationMetadataContexts)
                    {
                        collection.Add(CreateStructureKey("Application", context.Source));
                    }
                }

                if (module && _moduleMetadataContexts != null)
                {
                    foreach (ModuleMetadataContext context in _moduleMetadataContexts)
                    {
                        collection.Add(CreateStructureKey("Module", context.Source));
                    }
                }

                if (provider && _providerMetadataContexts != null)
                {
                    foreach (ProviderMetadataContext context in _providerMetadataContexts)
                    {
                        collection.Add(CreateStructureKey("Provider", context.Source));
                    }
                }
            }
        }

        private struct RequiredContextCalculator
        {
            /// <summary>
            /// Null until the first required context; that context's Added value then sticks.
            /// </summary>
            private bool? _required;

            /// <summary>
            /// Adds one Required key with an empty name only when the first required context was
            /// added. If it was removed or never seen, no key is added.
            /// </summary>
            public void Fill(ICollection<ApplicabilityContextKey> collection)
            {
                if (_required.GetValueOrDefault(false))
                {
                    collection.Add(new ApplicabilityContextKey(
                        ApplicabilityContextKeyType.Required, string.Empty));
                }
            }

            public void Process(RequiredApplicabilityContext context)
            {
                if (_required.HasValue)
                {
                    return;
                }

                _required = context.Added;
            }
        }
    }
}
