namespace BrariVan.Common
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using JetBrains.Annotations;

    /// <summary>
    /// An availability which is aggregated of a collection of availabilities.
    /// </summary>
    public sealed class AggregatedAvailability : NotificationModel, IAvailability
    {
        /// <summary>
        /// Holds all the availabilities the aggregated availability takes care of.
        /// </summary>
        private readonly IEnumerable<IAvailability> _availabilities;

        /// <summary>
        /// Holds whether the target is available.
        /// </summary>
        private bool _available;

        /// <summary>
        /// Initializes a new instance of the <see cref="AggregatedAvailability" /> class.
        /// </summary>
        /// <param name="availabilities">The availabilities.</param>
        public AggregatedAvailability([NotNull] params IAvailability[] availabilities)
        {
            Guard.ArgumentIsNotNull(availabilities, "availabilities");

            // Subscriptions are stored in Anchors, so they are released together with the other
            // anchors of this model.
            _availabilities = Initialize(availabilities);

            // Sets the starting value after every child is subscribed. With no children, All
            // returns true, so an empty aggregate starts out available.
            UpdateAvailability();
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="AggregatedAvailability"/> is available.
        /// </summary>
        public bool Available
        {
            get
            {
                return _available;
            }

            set
            {
                UpdateProperty(() => Available, ref _available, value);
            }
        }

        /// <summary>
        /// Initializes the specified availabilities.
        /// </summary>
        /// <param name="availabilities">The availabilities.</param>
        /// <returns>
        /// The ready list of availabilities.
        /// </returns>
        private IEnumerable<IAvailability> Initialize(IEnumerable<IAvailability> availabilities)
        {
            foreach (var availability in availabilities)
            {
                Anchors.Add(availability.OnValueChange(x => x.Available).Subscribe(UpdateAvailability));
            }

            // The params array is copied, so later changes to the caller's array do not change
            // what is aggregated.
            return new List<IAvailability>(availabilities);
        }

        /// <summary>
        /// Updates the <see cref="Available"/> property based on the underlying availabilities.
        /// </summary>
        private void UpdateAvailability()
        {
            // Logical AND: one unavailable child makes the whole aggregate unavailable.
            Available = _availabilities.All(a => a.Available);
        }
    }
}
