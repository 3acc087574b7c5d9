namespace GarlaTro.Contracts.Metadata {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Threading.Tasks;
    using BrariVan.Common;
    using BrariVan.Common.Helpers;
    using GarlaTro.Contracts.Context;
    using GarlaTro.Contracts.Prerequisites;

    /// <summary>
    ///     An object that encapsulates prerequisite metadata belongs to a specific entity.
    /// </summary>
    [Serializable]
    [DataContract(Name = "PrerequisiteProviderMetadata")]
    [ImmutableObject(true)]
    public sealed class PrerequisiteProviderMetadata : BaseMetadata, IEquatable<PrerequisiteProviderMetadata> {
        /// <summary>
        /// The data member names and orders are the serialized contract. This array holds the
        /// provided prerequisites after they have been converted to provider keys.
        /// </summary>
        [DataMember(Name = "prerequisites", Order = 0)]
        private readonly BasePrerequisite[] _providedPrerequisites;

        [DataMember(Name = "requiredPrerequisite", Order = 1)]
        private readonly PrerequisiteMetadata _requiredPrerequisiteMetadata;

        [DataMember(Name = "name", Order = 2)]
        private readonly string _prerequisiteProviderName;

        [DataMember(Name = "scheduler", Order = 3)]
        private readonly Prerequisite<TaskScheduler> _scheduler;

        /// <summary>
        /// The callback is excluded from serialization. A deserialized instance carries no
        /// callback, and PrerequisiteProviderFunc then returns null.
        /// </summary>
        [NonSerialized]
        private readonly Func<IPrerequisiteCallbackContext, object> _prerequisiteProviderFunc;

        /// <summary>
        ///     Constructs an instance of <see cref="PrerequisiteProviderMetadata" />.
        /// </summary>
        /// <param name="prerequisiteProviderFunc">A callback function to execute that provides the published prerequisites.</param>
        /// <param name="requiredPrerequisiteMetadata">
        ///     An instance of <see cref="PrerequisiteMetadata" /> that determines whether this
        /// prerequisite metadata should be published or not.
        /// </param>
        /// <param name="providedPrerequisites">The collection of published prerequisites by this metadata instance.</param>
        public PrerequisiteProviderMetadata(
            Func<IPrerequisiteCallbackContext, object> prerequisiteProviderFunc,
            PrerequisiteMetadata requiredPrerequisiteMetadata,
            IEnumerable<BasePrerequisite> providedPrerequisites)
            : this(string.Empty, prerequisiteProviderFunc, requiredPrerequisiteMetadata, providedPrerequisites) { }

        /// <summary>
        ///     Constructs an instance of <see cref="PrerequisiteProviderMetadata" />.
        /// </summary>
        /// <param name="prerequisiteProviderName">The logical name associated with this source of the publishing.</param>
        /// <param name="prerequisiteProviderFunc">A callback function to execute that provides the published prerequisites.</param>
        /// <param name="requiredPrerequisiteMetadata">
        ///     An instance of <see cref="PrerequisiteMetadata" /> that determines whether this
        /// prerequisite metadata should be published or not.
        /// </param>
        /// <param name="providedPrerequisites">The collection of published prerequisites by this metadata instance.</param>
        public PrerequisiteProviderMetadata(
            string prerequisiteProviderName,
            Func<IPrerequisiteCallbackContext, object> prerequisiteProviderFunc,
            PrerequisiteMetadata requiredPrerequisiteMetadata,
            IEnumerable<BasePrerequisite> providedPrerequisites)
            : this(
                prerequisiteProviderName,
                prerequisiteProviderFunc,
                requiredPrerequisiteMetadata,
                providedPrerequisites,
                MetadataContextScope.Current,
                null) { }

        /// <summary>
        ///     Constructs an instance of <see cref="PrerequisiteProviderMetadata" />.
        /// </summary>
        /// <param name="prerequisiteProviderName">The logical name associated with this source of the publishing.</param>
        /// <param name="prerequisiteProviderFunc">A callback function to execute that provides the published prerequisites.</param>
        /// <param name="requiredPrerequisiteMetadata">
        ///     An instance of <see cref="PrerequisiteMetadata" /> that determines whether this
        /// prerequisite metadata should be published or not.
        /// </param>
        /// <param name="providedPrerequisites">The collection of published prerequisites by this metadata instance.</param>
        /// <param name="context">The component context contains metadata about additional actions that should be applied.</param>
        /// <param name="scheduler">
        ///     The object that dictates how the <see cref="Task" /> associated with provider callback gets
        /// executed.
        /// </param>
        public PrerequisiteProviderMetadata(
            string prerequisiteProviderName,
            Func<IPrerequisiteCallbackContext, object> prerequisiteProviderFunc,
            PrerequisiteMetadata requiredPrerequisiteMetadata,
            IEnumerable<BasePrerequisite> providedPrerequisites,
            CompositeMetadataContext context,
            Prerequisite<TaskScheduler> scheduler)
            : base(context) {
            // These checks run after base(context) has already received the context. The shorter
            // constructors pass an empty name, MetadataContextScope.Current as the context, and a
            // null scheduler.
            Guard.ArgumentIsNotNull(requiredPrerequisiteMetadata, "requiredPrerequisiteMetadata");
            Guard.ArgumentIsNotNull(prerequisiteProviderFunc, "prerequisiteProviderFunc");
            // The name must not be null, but it may be empty, as the shorter constructors pass
            // string.Empty.
            Guard.ArgumentIsNotNull(prerequisiteProviderName, "prerequisiteProviderName");
            Guard.ArgumentIsNotNull(providedPrerequisites, "providedPrerequisites");

            // The scheduler is not checked; null means the default scheduler should be used.
            _scheduler = scheduler;
            _prerequisiteProviderName = prerequisiteProviderName;
            _prerequisiteProviderFunc = prerequisiteProviderFunc;
            _requiredPrerequisiteMetadata = requiredPrerequisiteMetadata;
            // The prerequisites are stored as their ToProviderKey results, not as given.
            // Prerequisites, equality, hashing and ToString all see the converted values.
            _providedPrerequisites = GetProviderPrerequisites(providedPrerequisites);
        }

        /// <summary>
        ///     The collection of prerequisites provided by this metadata.
        /// </summary>
        public IEnumerable<BasePrerequisite> Prerequisites {
            get {
                return _providedPrerequisites;
            }
        }

        /// <summary>
        ///     The Func callback that is executed when this metadata is published.
        /// </summary>
        public Func<IPrerequisiteCallbackContext, object> PrerequisiteProviderFunc {
            get {
                return _prerequisiteProviderFunc;
            }
        }

        /// <summary>
        ///     An instance of <see cref="PrerequisiteMetadata" /> whose result of evaluation determines the publish
        /// of <see cref="PrerequisiteProviderMetadata" />.
        /// </summary>
        public PrerequisiteMetadata RequiredPrerequisiteMetadata {
            get {
                return _requiredPrerequisiteMetadata;
            }
        }

        /// <summary>
        ///     The logical name associated to the pair of <see cref="Prerequisites" /> and
        /// <see cref="PrerequisiteProviderFunc" />.
        /// This is used to represent an external source that published the prerequisites.
        /// This may be used for fast runtime prerequisite evaluation.
        /// </summary>
        public string PrerequisiteProviderName {
            get {
                return _prerequisiteProviderName;
            }
        }

        /// <summary>
        ///     An instance of <see cref="Prerequisite{Object}" /> determines how the <see cref="Task" /> associated with
        /// <see cref="PrerequisiteProviderFunc" /> callback should be scheduled.
        /// If its value is null then the default scheduler should be used.
        /// </summary>
        public Prerequisite<TaskScheduler> Scheduler {
            get {
                return _scheduler;
            }
        }

        /// <summary>
        ///     Accepts the specified visitor to provide metadata information of this instance.
        /// </summary>
        /// <param name="visitor">The instance of <see cref="IMetadataVisitor" /> interface.</param>
        public override void Accept(IMetadataVisitor visitor) {
            Guard.ArgumentIsNotNull(visitor, "visitor");

            if (!visitor.VisitEnter(this)) {
                return;
            }

            // Provided prerequisites are visited before the required metadata. Visitors that
            // collect in order depend on this sequence.
            foreach (var prerequisite in _providedPrerequisites) {
                prerequisite.Accept(visitor);
            }
            // The nested PrerequisiteMetadata gets its own VisitEnter and VisitLeave pair inside
            // this instance's pair.
            RequiredPrerequisiteMetadata.Accept(visitor);

            visitor.VisitLeave(this);
        }

        /// <summary>
        ///     Determines whether the specified <see cref="PrerequisiteProviderMetadata" /> instance is equal to the current
        /// instance.
        /// </summary>
        /// <param name="other">The instance of <see cref="PrerequisiteProviderMetadata" /> class to compare.</param>
        /// <returns>
        ///     This method returns <c>true</c> if the specified instance of <see cref="PrerequisiteProviderMetadata" /> equals to
        /// the current instance; otherwise <c>false</c>.
        /// </returns>
        public bool Equals(PrerequisiteProviderMetadata other) {
            // Equality ignores the name, callback, scheduler and context. Two providers with the
            // same prerequisites and required metadata compare equal even when their callbacks
            // differ. The order of the provided prerequisites matters.
            return (other != null)
                   && _providedPrerequisites.SequenceEqual(other._providedPrerequisites)
                   && _requiredPrerequisiteMetadata.Equals(other._requiredPrerequisiteMetadata);
        }

        /// <summary>
        ///     Determines whether the specified System.Object is equal to the current instance.
        /// </summary>
        /// <param name="obj">The System.Object to compare with the current instance.</param>
        /// <returns>
        ///     This method returns <c>true</c> if the specified System.Object is equal to the
        /// current instance; otherwise <c>false</c>.
        /// </returns>
        public override bool Equals(object obj) {
            return Equals(obj as PrerequisiteProviderMetadata);
        }

        /// <summary>
        ///     Returns a hash code for this <see cref="PrerequisiteProviderMetadata" /> instance.
        /// </summary>
        /// <returns>A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.</returns>
        public override int GetHashCode() {
            // Uses the same two fields that Equals compares.
            return HashCodeHelper.GetHashCode(_requiredPrerequisiteMetadata, _providedPrerequisites);
        }

        /// <summary>
        ///     Returns a string that represents the current object.
        /// </summary>
        /// <returns>A <see cref="System.String" /> containing a string representation of the current instance.</returns>
        public override string ToString() {
            // Invariant culture keeps the text the same on every machine. Each provided
            // prerequisite is formatted by its own ToString.
            return string.Format(
                CultureInfo.InvariantCulture,
                "Prerequisite: {0}{1}Required prerequisite: {2}",
                string.Join(", ", (IEnumerable<BasePrerequisite>)_providedPrerequisites),
                Environment.NewLine,
                _requiredPrerequisiteMetadata);
        }

        /// <summary>
        /// The copy strategy is chosen by runtime type. IList uses indexed access, ICollection
        /// fills an array sized up front, and anything else grows a list. Every element is
        /// converted with ToProviderKey.
        /// </summary>
        private static BasePrerequisite[] GetProviderPrerequisites(IEnumerable<BasePrerequisite> prerequisites) {
            // IList is tested first because every IList is also an ICollection. Arrays and List
            // therefore take the indexed path.
            var list = prerequisites as IList<BasePrerequisite>;
            if (list != null) {
                return GetProviderPrerequisites(list);
            }

            var collection = prerequisites as ICollection<BasePrerequisite>;
            if (collection != null) {
                return GetProviderPrerequisites(collection);
            }

            // A lazy sequence is enumerated exactly once here.
            var result = new List<BasePrerequisite>();
            foreach (var prerequisite in prerequisites) {
                result.Add(prerequisite.ToProviderKey());
            }
            return result.ToArray();
        }

        private static BasePrerequisite[] GetProviderPrerequisites(ICollection<BasePrerequisite> prerequisites) {
            // The array is sized from Count, so the collection must yield exactly Count items
            // while it is enumerated.
            var result = new BasePrerequisite[prerequisites.Count];
            int i = 0;
            foreach (var prerequisite in prerequisites) {
                result[i++] = prerequisite.ToProviderKey();
            }
            return result;
        }

        private static BasePrerequisite[] GetProviderPrerequisites(IList<BasePrerequisite> prerequisites) {
            var result = new BasePrerequisite[prerequisites.Count];
            for (int i = 0; i < result.Length; i++) {
                result[i] = prerequisites[i].ToProviderKey();
            }
            return result;
        }
    }
}
