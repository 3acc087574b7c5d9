/*
 * Routes each element found under a resources element to the reader for its kind, chosen by
 * element name. Any other element returns null so that the caller can skip it.
 */
namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Java.Jnlp.Serialization
{
    using System.Xml.Linq;
    using BrariVan.Toolbar.Foundation.Model.AppLaunch.Java.Jnlp.Dto;

    internal class ResourceXmlDeserializer : IXmlDeserializer<IResourceDto>
    {
        private readonly IXmlDeserializer<J2SeResourceDto> _j2SeXmlDeserializer;
        private readonly IXmlDeserializer<JarResourceDto> _jarXmlDeserializer;
        private readonly IXmlDeserializer<NativeLibResourceDto> _nativeLibXmlDeserializer;
        private readonly IXmlDeserializer<PropertyResourceDto> _propertyXmlDeserializer;

        public ResourceXmlDeserializer(IXmlDeserializer<J2SeResourceDto> j2SeXmlDeserializer,
                                       IXmlDeserializer<JarResourceDto> jarXmlDeserializer,
                                       IXmlDeserializer<NativeLibResourceDto> nativeLibXmlDeserializer,
                                       IXmlDeserializer<PropertyResourceDto> propertyXmlDeserializer)
        {
            Argument.RequireNotNull(j2SeXmlDeserializer, "j2SeXmlDeserializer");
            Argument.RequireNotNull(jarXmlDeserializer, "jarXmlDeserializer");
            Argument.RequireNotNull(nativeLibXmlDeserializer, "nativeLibXmlDeserializer");
            Argument.RequireNotNull(propertyXmlDeserializer, "propertyXmlDeserializer");

            _j2SeXmlDeserializer = j2SeXmlDeserializer;
            _jarXmlDeserializer = jarXmlDeserializer;
            _nativeLibXmlDeserializer = nativeLibXmlDeserializer;
            _propertyXmlDeserializer = propertyXmlDeserializer;
        }

        public IResourceDto Deserialize(XElement arg)
        {
            // LocalName ignores any XML namespace, so a namespaced jar element is still routed.
            // Matching is case-sensitive, so JAR falls through to the default.
            switch (arg.Name.LocalName)
            {
                // java and j2se are treated as the same element, and both produce a
                // J2SeResourceDto.
                case "java":
                case "j2se":
                    return _j2SeXmlDeserializer.Deserialize(arg);
                case "jar":
                    return _jarXmlDeserializer.Deserialize(arg);
                case "nativelib":
                    return _nativeLibXmlDeserializer.Deserialize(arg);
                case "property":
                    return _propertyXmlDeserializer.Deserialize(arg);
                default:
                    // Null marks an unsupported tag. JnlpDeserializer drops these results, so such
                    // tags add nothing to Resources.
                    return null;
            }
        }
    }
}
