/*
 * Pairs a name with the delegate obtained by invoking the selector once, when the accessor is
 * constructed.
 */
using System;
using System.Diagnostics;

namespace BrariVan.Common.Observers
{
    [DebuggerDisplay("{Name} : {typeof(TProperty)}")]
    internal class Accessor
    {
        public Accessor(string name, Func<MulticastDelegate> propertySelector)
        {
            Guard.ArgumentIsNotNull(propertySelector, nameof(propertySelector));

            Name = name;
            Getter = propertySelector();
        }

        public string Name { get; private set; }

        public MulticastDelegate Getter { get; private set; }
    }
}
