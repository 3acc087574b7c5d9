/*
 * XML root of the application map: every Application element in the
 * BrariVan.Toolbar.ApplicationMap namespace becomes one ApplicationDto in the list.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge.Metadata.Xml
{
    [XmlRoot("ApplicationMap", Namespace = "BrariVan.Toolbar.ApplicationMap")]
    public sealed class ApplicationMapDto
    {
        [XmlElement("Application")]
        public List<ApplicationDto> Applications = new List<ApplicationDto>();
    }
}
