/*
 * Describes where a setter's value comes from: an intent key, a default value or both, with flags
 * telling which were given.
 */
using BrariVan.Toolbar.Opus.Service.Contracts.Setters;

namespace BrariVan.Toolbar.Opus.Service.Model.Setters
{
    internal class SetterSource<TValue>: ISetterSource<TValue>
    {
        public SetterSource(string intentKey, TValue defaultValue)
        {
            IntentKeySpecified = true;
            IntentKey = intentKey;
            DefaultValueSpecified = true;
            DefaultValue = defaultValue;
        }

        /// <summary>
        /// Key only: DefaultValue is the type's default, but because DefaultValueSpecified is
        /// false, Message lists the key as required.
        /// </summary>
        public SetterSource(string intentKey) 
        {
            IntentKeySpecified = true;
            IntentKey = intentKey;
            DefaultValueSpecified = false;
            DefaultValue = default;
        }

        /// <summary>
        /// Default only: IntentKey is null, so Message records no intent key for this setter.
        /// </summary>
        public SetterSource( TValue defaultValue)
        {
            IntentKeySpecified = false;
            IntentKey = null;
            DefaultValueSpecified = true;
            DefaultValue = defaultValue;
        }

        public bool IntentKeySpecified { get; private set; }

        public string IntentKey { get; private set; }

        public bool DefaultValueSpecified { get; private set; }

        public TValue DefaultValue { get; private set; }
    }
}
