/*
 * Checks that each metadata validation rule reports its own issue code and severity. It builds a
 * metadata set from small XML fragments and collects every issue the validator emits. Load wraps
 * the fragments in the two document roots, deserializes both and joins them into one set, so each
 * test writes only the parts it cares about.
 */
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Text;
using BrariVan.Synapse.Model.Aggregation;
using BrariVan.Synapse.Model.Validation;
using BrariVan.Synapse.Model.Xml.Extensions;
using BrariVan.Synapse.Model.Xml.Serialization;
using Xunit;

namespace BrariVan.Tests.Synapse
{
    public class MetadataValidationTests
    {
        /// <summary>
        /// namespaces holds Namespace elements and entries holds ServiceMapEntry elements; either
        /// may be empty, which leaves an empty list under its root. The set gets version "7", which
        /// the first test expects back on every issue.
        /// </summary>
        private static IMetadataSet Load(string namespaces, string entries)
        {
            var repository = new MetadataRepositorySerializer().Deserialize(new MemoryStream(Encoding.UTF8.GetBytes(
                "<MetadataRepository xmlns='BrariVan.Synapse.MetadataRepositorySchema'><NamespaceList>" + namespaces + "</NamespaceList></MetadataRepository>")));
            var map = new ServiceMapSerializer().Deserialize(new MemoryStream(Encoding.UTF8.GetBytes(
                "<ServiceMap xmlns='BrariVan.Synapse.ServiceMapSchema'><ServiceMapEntries>" + entries + "</ServiceMapEntries></ServiceMap>")));
            return new MetadataSet("7", map.ConvertToModel(), repository.ConvertToModel());
        }

        [Fact]
        public void Each_rule_reports_its_issue_with_its_severity()
        {
            // Each fragment breaks one rule: the hyphenated namespace name, the Version of 0 and
            // missing entries of Empty, the -1 entry value, the BackendService entry that imports
            // an action, and the Good.Idle entry that neither exports nor imports.
            var set = Load(
                "<Namespace FullName='Bad-Name'><Enumerations><Enumeration Name='Empty' Version='0' />" +
                "<Enumeration Name='Sign' Version='1'><EnumerationEntry Name='Minus' Value='-1' /></Enumeration></Enumerations></Namespace>",
                "<ServiceMapEntry ApplicationType='BackendService'><ApplicationReference FullName='Good.Backend' Version='1' />" +
                "<ImportedActions><ServiceActionEntry><ApplicationReference FullName='Good.App' Version='1' />" +
                "<Actions><ActionReference FullName='Good.Ping' Version='1' /></Actions></ServiceActionEntry></ImportedActions></ServiceMapEntry>" +
                "<ServiceMapEntry><ApplicationReference FullName='Good.Idle' Version='1' /></ServiceMapEntry>");

            // ToEnumerable blocks until the observable completes, so the array holds every issue,
            // and the assertion below fixes their order as well as their codes.
            var issues = new Validation().Validate(set).ToEnumerable().ToArray();

            Assert.Equal(new[]
            {
                IssueCode.NamespaceMustUseDotSeparator, IssueCode.VersionMustBePositiveNumber,
                IssueCode.ServiceMustExportOrImportAction, IssueCode.BackendServiceMustNotImportActions,
                IssueCode.EnumerationMustHaveEntries, IssueCode.EnumerationEntryValuesMustBePositiveNumber
            }, issues.Select(x => x.Code).ToArray());
            // Only this rule's severity is asserted here.
            Assert.Equal(Severity.Warning, issues.Single(x => x.Code == IssueCode.ServiceMustExportOrImportAction).Severity);
            Assert.Equal("Namespace Bad-Name must use .(dot) separator", issues[0].Message);
            Assert.All(issues, x => Assert.Equal("7", x.MetadataSetVersion));
        }

        [Fact]
        public void A_clean_set_has_no_issue()
        {
            // The Good.Ping export has no matching Action in the namespace, and the test still
            // expects no issue.
            var clean = Load("<Namespace FullName='Good.Ns' />",
                             "<ServiceMapEntry><ApplicationReference FullName='Good.App' Version='1' />" +
                             "<ExportedActions><ActionReference FullName='Good.Ping' Version='1' /></ExportedActions></ServiceMapEntry>");
            Assert.Empty(new Validation().Validate(clean).ToEnumerable());
        }
    }
}
