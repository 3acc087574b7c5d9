/*
 * Parameter attribute recording which prerequisite type should satisfy the parameter, plus an
 * optional key. Any type passed in must derive from BasePrerequisite, and a key on its own selects
 * the open generic KeyedPrerequisite<,>.
 */
using BrariVan.Common;
using GarlaTro.Contracts.Prerequisites;
using System;

namespace GarlaTro.Contracts
{
    [AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false)]
    public class PrerequisiteAttribute : Attribute
    {
        readonly Type _prerequisiteType;
        readonly object _key;

        public PrerequisiteAttribute(Type prerequisiteType)
        {
            // With this constructor, Key stays null.
            ValidatePrerequisiteType(prerequisiteType);
            _prerequisiteType = prerequisiteType;
        }

        public PrerequisiteAttribute(object key)
        {
            Guard.ArgumentIsNotNull(key, "key");
            _key = key;
            // This fixed type is not run through ValidatePrerequisiteType.
            _prerequisiteType = typeof(KeyedPrerequisite<,>);
        }

        public PrerequisiteAttribute(Type prerequisiteType, object key)
        {
            Guard.ArgumentIsNotNull(key, "key");
            ValidatePrerequisiteType(prerequisiteType);
            _key = key;
            _prerequisiteType = prerequisiteType;
        }

        public object Key { get { return _key; } }

        public Type PrerequisiteType { get { return _prerequisiteType; } }

        static void ValidatePrerequisiteType(Type prerequisiteType)
        {
            Guard.ArgumentIsNotNull(prerequisiteType, "prerequisiteType");
            // Also accepts open generic definitions whose base chain reaches BasePrerequisite.
            Guard.IsTrue(typeof(BasePrerequisite).IsAssignableFrom(prerequisiteType), () =>
                "prerequisiteType should be derived from BasePrerequisite.");
        }
    }
}
