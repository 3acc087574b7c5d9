/*
 * XML shape of the application map: an ApplicationMap root whose Application children, unwrapped,
 * fill the list.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge.Metadata.Xml
{
    [XmlRoot("ApplicationMap")]
    public sealed class ApplicationMapDto
    {
        [XmlElement("Application")]
        public List<ApplicationDto> Applications = new List<ApplicationDto>();
    }
}
