/*
 * Builds a message model from its setters, indexing each by field name; for a collection setter,
 * its item setter is indexed first. Each setter is also visited by IntentKeyChecker, which records
 * which intent key it reads and whether it has a default. Keys without a default form the required
 * set that ContainsIntentKeys tests. MapField returns the setter for a field name or throws
 * OpusException.
 */
using System.Collections.Generic;
using System.Linq;
using BrariVan.Synapse.Model.References;
using BrariVan.Toolbar.Opus.Service.Contracts;
using BrariVan.Toolbar.Opus.Service.Contracts.Setters;

namespace BrariVan.Toolbar.Opus.Service.Model
{
    internal class Message : IMessage
    {
        /// <summary>
        /// Intent keys that have no default value; fixed after construction.
        /// </summary>
        private readonly HashSet<string> _requiredIntentKeys;
        /// <summary>
        /// Used only during construction to gather one description per setter that names an intent
        /// key.
        /// </summary>
        private readonly List<IntentKeyDescription> _intentKeys = new List<IntentKeyDescription>();
        /// <summary>
        /// Keyed by field name; Dictionary.Add throws on a duplicate field name, including an item
        /// setter whose field name matches another setter.
        /// </summary>
        private readonly Dictionary<string, ISetter> _setters = new Dictionary<string, ISetter>();

        public Message(IMessageReference messageReference, IEnumerable<ISetter> setters)
        {
            MessageReference = messageReference;
            // One checker is shared across all setters and each Visit overwrites its description,
            // so the description must be read right after Accept.
            var intentKeyChecker = new IntentKeyChecker();
            foreach (var setter in setters)
            {
                ProcessSetter(intentKeyChecker, setter);
            }

            // Example: setters reading key "a" without a default and key "b" with a default give a
            // required set of just "a".
            _requiredIntentKeys = new HashSet<string>(_intentKeys.Where(x => !x.HasDefaultValue).Select(x => x.IntentKey));
        }

        public IMessageReference MessageReference { get; private set; }

        public IEnumerable<ISetter> Setters => _setters.Values;

        public bool ContainsIntentKeys(IEnumerable<string> keys)
        {
            // IsSubsetOf ignores extra and repeated keys; with no required keys, any key set
            // passes, even an empty one.
            return _requiredIntentKeys.IsSubsetOf(keys);
        }

        public ISetter MapField(string fieldName)
        {
            // ReSharper disable once InvertIf
            if (!_setters.TryGetValue(fieldName, out var setter))
            {
                throw new OpusException($"Cannot find mapping for field '{fieldName}'");
            }

            return setter;
        }

        /// <summary>
        /// Recursion handles the item setter before the collection itself, so nested collections
        /// register from the innermost outward.
        /// </summary>
        private void ProcessSetter(IntentKeyChecker checker, ISetter setter)
        {
            if (setter is ICollectionSetter collectionSetter)
            {
                ProcessSetter(checker, collectionSetter.ItemSetter);
            }

            _setters.Add(setter.FieldName, setter);
            setter.Accept(checker);
            // Setters with no intent key, such as message setters or sources built only from a
            // default, add nothing to the required set.
            if (!string.IsNullOrEmpty(checker.IntentKeyDescription.IntentKey))
            {
                _intentKeys.Add(checker.IntentKeyDescription);
            }
        }

        /// <summary>
        /// Turns each setter kind into an IntentKeyDescription; primitive setters take it from
        /// their source, and the other kinds are handled individually.
        /// </summary>
        private class IntentKeyChecker : ISetterVisitor
        {
            public IntentKeyDescription IntentKeyDescription { get; private set; }

            public void Visit(IStringSetter setter)
            {
                IntentKeyDescription = CreateIntentKeyDescription(setter);
            }

            public void Visit(IIntegerSetter setter)
            {
                IntentKeyDescription = CreateIntentKeyDescription(setter);
            }

            public void Visit(ILongSetter setter)
            {
                IntentKeyDescription = CreateIntentKeyDescription(setter);
            }

            public void Visit(IDoubleSetter setter)
            {
                IntentKeyDescription = CreateIntentKeyDescription(setter);
            }

            public void Visit(IDateTimeSetter setter)
            {
                IntentKeyDescription = CreateIntentKeyDescription(setter);
            }

            public void Visit(IBooleanSetter setter)
            {
                IntentKeyDescription = CreateIntentKeyDescription(setter);
            }

            public void Visit(IByteSetter setter)
            {
                IntentKeyDescription = CreateIntentKeyDescription(setter);
            }

            public void Visit(IEnumSetter setter)
            {
                IntentKeyDescription = CreateIntentKeyDescription(setter);
            }

            public void Visit(ICollectionSetter setter)
            {
                // Collections are never required: HasDefaultValue is forced to true even though
                // the collection still reads its intent key.
                IntentKeyDescription = new IntentKeyDescription {IntentKey = setter.IntentKey, HasDefaultValue = true};
            }

            public void Visit(IMessageSetter setter)
            {
                // Message setters read no intent key of their own, so ProcessSetter skips this
                // empty description.
                IntentKeyDescription = new IntentKeyDescription();
            }

            public void Visit(IBlobSettter setter)
            {
                IntentKeyDescription = CreateIntentKeyDescription(setter);
            }

            private IntentKeyDescription CreateIntentKeyDescription<T>(IPrimitiveSetter<T> setter)
            {
                // The key is null when the source did not specify one.
                return new IntentKeyDescription
                {
                    IntentKey = setter.Source.IntentKeySpecified ? setter.Source.IntentKey : null,
                    HasDefaultValue = setter.Source.DefaultValueSpecified
                };
            }
        }

        private class IntentKeyDescription
        {
            public string IntentKey { get; set; }

            public bool HasDefaultValue { get; set; }
        }
    }
}
