using System;

namespace GarlaTro.Contracts.Prerequisites
{
    /// <summary>
    /// Marks a prerequisite provider with the prerequisite type it is handed (none given: the
    /// provider's own key); it documents the provider and no code reads it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    public sealed class RequireAttribute : Attribute
    {
        public RequireAttribute()
        {
        }

        public RequireAttribute(Type prerequisiteType)
        {
            PrerequisiteType = prerequisiteType;
        }

        public Type PrerequisiteType { get; }
    }
}
