/*
 * Marks a class whose state keys must keep an earlier type name. StateKey uses the given string
 * verbatim in place of the name it would compute, and an empty name is rejected.
 */
using BrariVan.Common;
using System;

namespace GarlaTro.UI.Contracts.StateSerialization
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class StateKeyTypeRedirectAttribute : Attribute
    {
        private readonly string _previousTypeName;

        public StateKeyTypeRedirectAttribute(string previousTypeName)
        {
            Guard.ArgumentIsNotEmpty(previousTypeName, "previousTypeName");

            _previousTypeName = previousTypeName;
        }

        public string PreviousTypeName
        {
            get { return _previousTypeName; }
        }
    }
}
