/*
 * Parameter attribute that passes the open generic InjectionPrerequisite<> type to its base
 * attribute, optionally with a string key.
 */
using System;
using BrariVan.Shell.Contracts.Prerequisites;

namespace GarlaTro.Contracts
{
    [AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false)]
    public class InjectionPrerequisiteAttribute : PrerequisiteAttribute
    {
        public InjectionPrerequisiteAttribute() : base(typeof(InjectionPrerequisite<>))
        {
        }

        public InjectionPrerequisiteAttribute(string key) : base(typeof(InjectionPrerequisite<>), key)
        {
        }
    }
}
