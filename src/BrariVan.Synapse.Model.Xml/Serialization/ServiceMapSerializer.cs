/*
 * Reads and writes the ServiceMap model, validating it against the ServiceMap schema kept in the
 * resources.
 */
namespace BrariVan.Synapse.Model.Xml.Serialization
{
    using BrariVan.Synapse.Model.Xml.ServiceMap;
    using Properties;

    public class ServiceMapSerializer : BaseSerializer<ServiceMap>
    {
        public ServiceMapSerializer()
            : base(Resources.ServiceMapSchema)
        {
        }
    }
}
