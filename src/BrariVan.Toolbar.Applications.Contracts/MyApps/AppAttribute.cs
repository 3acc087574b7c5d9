/*
 * Immutable attribute of an app: an id, its attribute type, a string value and an order number,
 * all set once in the constructor.
 */
namespace BrariVan.Toolbar.Applications.Contracts.MyApps
{
    public class AppAttribute
    {
        public AppAttribute(int id, AppAttributeType attributeType, string value, int order)
        {
            this.Id = id;
            this.AttributeType = attributeType;
            this.Value = value;
            this.Order = order;
        }

        public int Id { get; }
        public AppAttributeType AttributeType { get; }
        public string Value { get; }
        public int Order { get; }
    }
}
