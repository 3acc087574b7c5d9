/*
 * Converts enumerations and their entries between the XML metadata-repository DTOs and the model
 * entities, in both directions. It has four Convert overloads that C# picks by argument type, so
 * Select(Convert) maps each entry with the matching entry overload. Versions pass through
 * CommonNameHelper.ConvertVersion each way.
 */
using System;
using System.Linq;
using BrariVan.Synapse.Model.Attributes;
using BrariVan.Synapse.Model.Entities;
using BrariVan.Synapse.Model.Xml.Helpers;
using BrariVan.Synapse.Model.Xml.MetadataRepository;

namespace BrariVan.Synapse.Model.Xml.Extensions
{
    public static class EnumerationExtensions
    {
        public static IEnumeration Convert(this MetadataRepository.Enumeration enumeration)
        {
            // A DTO with no entry array yields an empty sequence; the projection stays deferred
            // here, unlike the ToArray on the way back.
            var enumEntries = enumeration.EnumerationEntry == null
                                  ? Enumerable.Empty<IEnumerationEntry>()
                                  : enumeration.EnumerationEntry.Select(Convert);

            // A null description becomes an empty string, and the model always gets an empty
            // attribute list.
            return new Entities.Enumeration(new References.NameReference(enumeration.Name, CommonNameHelper.ConvertVersion(enumeration.Version)), enumeration.Description ?? String.Empty, enumEntries, Enumerable.Empty<IEnumerationAttribute>());
        }

        public static MetadataRepository.Enumeration Convert(this IEnumeration enumeration)
        {
            return new MetadataRepository.Enumeration
                       {
                           Name = enumeration.Name.Name,
                           Version = CommonNameHelper.ConvertVersion(enumeration.Name.Version),
                           Description = enumeration.Description,
                           EnumerationEntry = enumeration.Entries.Select(Convert).ToArray()
                       };
        }

        public static IEnumerationEntry Convert(this EnumerationEnumerationEntry entry)
        {
            // Values are parsed with the current culture but written with InvariantCulture; "42"
            // becomes 42, while non-numeric or out-of-range text makes Int32.Parse throw.
            return new Entities.EnumerationEntry(entry.Name, Int32.Parse(entry.Value), entry.Description ?? String.Empty);
        }

        public static EnumerationEnumerationEntry Convert(this IEnumerationEntry entry)
        {
            return new EnumerationEnumerationEntry
                       {
                           Name = entry.Name,
                           Value = entry.Value.ToString(System.Globalization.CultureInfo.InvariantCulture),
                           Description = entry.Description
                       };
        }
    }
}
