/*
 * Supplies a constructor argument from a value set by name in the factory context rather than from
 * a prerequisite, so it reports no prerequisite.
 */
namespace GarlaTro.Contracts.Builders.RegistrationInstanceBuilders
{
    using System;
    using GarlaTro.Contracts.Prerequisites;

    internal sealed class NamedParameterDependency<TParameter> : IParameterDependency
    {
        private readonly string _parameterName;

        public NamedParameterDependency(string parameterName)
        {
            _parameterName = parameterName;
        }

        public Type ParameterType
        {
            get
            {
                return typeof(TParameter);
            }
        }

        public object Get(IFactoryContext context)
        {
            return context.GetParameterValue<TParameter>(_parameterName);
        }

        public T GetValue<T>(IFactoryContext context)
        {
            // The lookup key uses T, not TParameter, so the value is found only when T is the type
            // it was set with.
            return context.GetParameterValue<T>(_parameterName);
        }

        public bool TryGetPrerequisite(out BasePrerequisite prerequisite)
        {
            prerequisite = null;
            return false;
        }
    }
}
