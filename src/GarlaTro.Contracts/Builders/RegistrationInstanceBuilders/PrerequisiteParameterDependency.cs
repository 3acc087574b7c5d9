/*
 * Supplies a constructor argument by asking the factory context for the value of a Prerequisite of
 * the parameter type. That prerequisite is either the one given or an unkeyed one made by default,
 * and it is always reported.
 */
namespace GarlaTro.Contracts.Builders.RegistrationInstanceBuilders
{
    using System;
    using GarlaTro.Contracts.Prerequisites;

    internal sealed class PrerequisiteParameterDependency<TParameter> : IParameterDependency
    {
        private readonly BasePrerequisite _prerequisite;

        public PrerequisiteParameterDependency()
        {
            _prerequisite = new Prerequisite<TParameter>();
        }

        public PrerequisiteParameterDependency(Prerequisite<TParameter> prerequisite)
        {
            _prerequisite = prerequisite;
        }

        public Type ParameterType
        {
            get
            {
                return _prerequisite.PrerequisiteType;
            }
        }

        public object Get(IFactoryContext context)
        {
            // Casts back from the stored base type; both constructors store a
            // Prerequisite<TParameter>, so this cast holds.
            return context.GetParameterValue((Prerequisite<TParameter>)_prerequisite);
        }

        public T GetValue<T>(IFactoryContext context)
        {
            // The stored prerequisite must be a Prerequisite<T>, or this cast throws
            // InvalidCastException.
            return context.GetParameterValue((Prerequisite<T>)_prerequisite);
        }

        public bool TryGetPrerequisite(out BasePrerequisite prerequisite)
        {
            prerequisite = _prerequisite;
            return true;
        }
    }
}
