using BrariVan.Common;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Application.Settings
{
    /// <summary>
    /// Provides base key for well known setting.
    /// </summary>
    /// <typeparam name="T">Type of settings value.</typeparam>
    public abstract class BaseSettingsKey<T> : BaseSettingsKey
    {
        private readonly T _defaultValue;
        private readonly KeyedPrerequisite<string, T> _prerequisite;
        private readonly bool _isDefaultValueProvided;

        /// <summary>
        /// Leaves IsDefaultValueProvided false. The chained constructor first sets it to true, and
        /// this body then runs after it.
        /// </summary>
        protected BaseSettingsKey(string key, KeyedPrerequisite<string, T> converterPrerequisite)
            : this(key: key, defaultValue: default(T), prerequisite: converterPrerequisite)
        {
            _isDefaultValueProvided = false;
        }

        /// <summary>
        /// Initialize instance of key for well known setting.
        /// </summary>
        /// <param name="key">Key name in settings collections.</param>
        protected BaseSettingsKey(string key, T defaultValue, KeyedPrerequisite<string, T> prerequisite)
            : base(key: key, converterPrerequisite: prerequisite)
        {
            // Set to true here, before the guard, and reset by the two-argument constructor, so
            // only the chain that takes a default reports one.
            _isDefaultValueProvided = true;
            Guard.ArgumentIsNotNull(key, nameof(key));
            _defaultValue = defaultValue;
            _prerequisite = prerequisite;
        }

        /// <summary>
        /// Holds default(T) when no default was provided, so check IsDefaultValueProvided before
        /// trusting it.
        /// </summary>
        public T DefaultValue => _defaultValue;

        public bool IsDefaultValueProvided => _isDefaultValueProvided;

        public KeyedPrerequisite<string, T> ConverterPrerequisite => _prerequisite;
    }
}
