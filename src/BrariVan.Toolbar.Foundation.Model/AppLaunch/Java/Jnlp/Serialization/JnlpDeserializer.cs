/*
 * Turns JNLP text into a JnlpDto. The content is trimmed and parsed as XML, then the codebase
 * attribute, the single application-desc element and every element inside each resources element
 * are read. Resource elements go to the injected resource deserializer, and the os and arch
 * attributes of the enclosing resources element become platform flags on each result that supports
 * them. Parse failures are logged and rethrown as ApplicationException.
 */
namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Java.Jnlp.Serialization
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using global::Common.Logging;
    using BrariVan.Toolbar.Foundation.Model.AppLaunch.Java.Jnlp.Dto;
    using Xml;

    internal class JnlpDeserializer : IJnlpDeserializer
    {
        private static readonly ILog Log = LogManager.GetLogger<JnlpDeserializer>();

        private readonly IXmlDeserializer<IResourceDto> _resourceXmlDeserializer;
        private readonly IXmlDeserializer<ApplicationDescriptionDto> _applicationDescriptionDtoDeserializer;

        public JnlpDeserializer(IXmlDeserializer<IResourceDto> resourceXmlDeserializer,
                                IXmlDeserializer<ApplicationDescriptionDto> applicationDescriptionDtoDeserializer)
        {
            if (resourceXmlDeserializer == null)
            {
                throw new ArgumentNullException("resourceXmlDeserializer");
            }

            if (applicationDescriptionDtoDeserializer == null)
            {
                throw new ArgumentNullException("applicationDescriptionDtoDeserializer");
            }

            _resourceXmlDeserializer = resourceXmlDeserializer;
            _applicationDescriptionDtoDeserializer = applicationDescriptionDtoDeserializer;
        }

        public IJnlpDto Deserialize(string content)
        {
            var root = ParseContentAsXDocument(content).Root;
            var result = new JnlpDto
                         {
                             Codebase = root.GetAttributeValueOrDefault("codebase", useDefaultForEmptyValue: true),
                             Resources = DeserializeResources(root).ToArray(),
                             ApplicationDescription = _applicationDescriptionDtoDeserializer
                                 .Deserialize(root.Descendants("application-desc").Single())
                         };

            return result;
        }

        private IEnumerable<IResourceDto> DeserializeResources(XElement root)
        {
            var resources = root.Descendants("resources");

            foreach (var resource in resources)
            {
                var os = resource.GetAttributeValueOrDefault("os", useDefaultForEmptyValue: true);
                // An absent os fits every platform. Otherwise any value containing "Windows"
                // matches case-sensitively, so "Windows 10" fits and "windows" does not.
                var suitsWindows = os == null || os.Contains("Windows");
                
                var arch = resource.GetAttributeValueOrDefault("arch", useDefaultForEmptyValue: true);
                // Arch must match exactly: "x86" gives SuitsX86 true and SuitsX64 false, "x86_64"
                // gives the reverse, "amd64" gives neither, and no arch gives both.
                var suitsX86 = arch == null || arch == "x86";
                var suitsX64 = arch == null || arch == "x86_64";

                // Descendants walks all nested levels, not just direct children. Elements the
                // resource deserializer does not recognise come back null and are skipped.
                foreach (var element in resource.Descendants())
                {
                    var deserializedDto = _resourceXmlDeserializer.Deserialize(element);
                    if (deserializedDto != null)
                    {
                        // Only system-dependent DTOs carry platform flags, so a j2se result is
                        // yielded without them.
                        var systemResourceDto = deserializedDto as SystemDependentResourceDto;
                        if (systemResourceDto != null)
                        {
                            systemResourceDto.SuitsWindows = suitsWindows;
                            systemResourceDto.SuitsX86 = suitsX86;
                            systemResourceDto.SuitsX64 = suitsX64;
                        }

                        yield return deserializedDto;
                    }
                }
            }
        }

        private static XDocument ParseContentAsXDocument(string jnlpContent)
        {
            // Trimming lets content with leading whitespace or blank lines before the XML
            // declaration still parse.
            jnlpContent = jnlpContent.Trim();

            try
            {
                return XDocument.Parse(jnlpContent);
            }
            catch (Exception ex)
            {
                LogJnlpContent(jnlpContent);

                throw new ApplicationException("An error occurred while parsing JNLP file as XML document.", ex);
            }
        }

        private static void LogJnlpContent(string jnlpContent)
        {
            Log.Debug("Improper JNLP:");
            Log.Debug(jnlpContent.TruncateLongString(1024));
        }
    }
}
