/*
 * Setter for a collection field: it names the intent key holding the collection, an item key and
 * the setter applied to each item. Message registers ItemSetter before the collection and never
 * marks the collection's key as required.
 */
using BrariVan.Toolbar.Opus.Service.Contracts.Setters;

namespace BrariVan.Toolbar.Opus.Service.Model.Setters
{
    internal class CollectionSetter: BaseSetter, ICollectionSetter
    {
        public CollectionSetter(string fieldName, string intentKey, string itemKey, ISetter itemSetter): base(fieldName)
        {
            IntentKey = intentKey;
            ItemSetter = itemSetter;
            ItemKey = itemKey;
        }

        public string IntentKey { get; private set; }

        public string ItemKey { get; private set; }

        public ISetter ItemSetter { get; private set; }

        public override void Accept(ISetterVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
