using System;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Contracts.Builders.RegistrationInstanceBuilders
{
    /// <summary>
    /// Provides a value dependency that is initialized to the default values when
    /// the constructor is called.
    /// </summary>
    /// <typeparam name="TParameter">The parameter type.</typeparam>
    internal sealed class ValueParameterDependency<TParameter> : IParameterDependency
    {
        /// <summary>
        /// The value is boxed once at construction, and the same object is handed to every created
        /// instance.
        /// </summary>
        private readonly object _value;

        public ValueParameterDependency(TParameter value)
        {
            _value = value;
        }

        /// <inheritdoc/>
        public Type ParameterType => typeof(TParameter);

        /// <inheritdoc/>
        public object Get(IFactoryContext context)
        {
            return _value;
        }

        /// <inheritdoc/>
        public T GetValue<T>(IFactoryContext context)
        {
            // The cast throws InvalidCastException when T does not match the stored value's type.
            return (T)_value;
        }

        /// <inheritdoc/>
        public bool TryGetPrerequisite(out BasePrerequisite prerequisite)
        {
            // Fixed values never register a prerequisite, so Build adds no requirement for them.
            prerequisite = null;
            return false;
        }
    }
}
