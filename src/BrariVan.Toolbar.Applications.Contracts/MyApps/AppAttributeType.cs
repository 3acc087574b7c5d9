/*
 * Immutable id and name pair that names a kind of app attribute.
 */
namespace BrariVan.Toolbar.Applications.Contracts.MyApps
{
    public class AppAttributeType
    {
        public AppAttributeType(int id, string name)
        {
            this.Id = id;
            this.Name = name;
        }

        public int Id { get; }
        public string Name { get; }
    }
}
