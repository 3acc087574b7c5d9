/*
 * Pairs each validation issue code with the message template for that issue. Each template has
 * exactly one {0} slot, which takes the detail the rule supplies, such as a name, a version number
 * or an application reference. A caller filling a template with string.Format therefore needs
 * exactly one argument.
 */
using System.Collections.Generic;

namespace BrariVan.Synapse.Model.Validation
{
    internal static class IssueCodeMap
    {
        /// <summary>
        /// Adding the same code twice in this initializer throws when the class is first used.
        /// Looking up a code that has no entry through the indexer throws KeyNotFoundException, so
        /// every code that a rule can raise needs an entry here.
        /// </summary>
        public static readonly Dictionary<IssueCode, string> Map = new Dictionary<IssueCode, string>
        {
            { IssueCode.MetadataIsEmpty                              , "Metadata set is empty: {0}" },
            { IssueCode.SomeRulesWereFailed            , "Due to other issues, these rules were failed to execute: {0}" },
            { IssueCode.DifferentAttributesSet               , "Entities have different attribute sets: {0}" },

            { IssueCode.NamesMustBeClsCompliant                          , "Name {0} must be CLS compliant" },
            { IssueCode.NamesMustNotMatchKeyword                      , "Name {0} must not match any keyword" },
            { IssueCode.NamespaceMustUseDotSeparator                    , "Namespace {0} must use .(dot) separator" },

            { IssueCode.VersionMustBePositiveNumber              , "Version number {0} must be greater than zero" },
            { IssueCode.BreakingChangesAreNotAllowed                       , "Breaking change are not allowed: {0}" },

            { IssueCode.OneServiceMustMatchOneApplication, "ApplicationReference {0} cannot match multiple Services" },
            { IssueCode.ServiceMustExportOrImportAction                , "Service {0} must Import or Export at least one Action" },
            
            { IssueCode.ImportedActionsMustBeDeclaredAsExported                      , "Imported Action {0} must be Exported by corresponding Application" },
            { IssueCode.ApplicationMustHaveAccessToRequiredNamespaces      , "Application {0} must have access to required Namespaces" },
            
            { IssueCode.NamespaceNameMustBeDefinedOnce                  , "Namespace {0} cannot be defined more than once" },
            { IssueCode.OneActionMustBeDefinedOnce                     , "Action {0} cannot be defined more than once" },
            { IssueCode.OneMessageMustBeDefinedOnce                    , "Message {0} cannot be defined more than once" },
            { IssueCode.OneEnumerationMustBeDefinedOnce                , "Enumeration {0} cannot be defined more than once" },

            { IssueCode.ReferencedActionMustBeDefined                        , "Referenced Action {0} must be defined in MetadataRepository" },
            { IssueCode.ReferencedMessageMustBeDefined                       , "Referenced Message {0} must be defined in MetadataRepository" },
            { IssueCode.ReferencedEnumerationMustBeDefined                   , "Referenced Enumeration {0} must be defined in MetadataRepository" },
            { IssueCode.ExportedActionsShouldBeImported                    , "Exported Action {0} should be Imported by corresponding Application" },

            { IssueCode.ReferencedActionIsObsolete            , "Referenced Action {0} has Obsolete attribute attached" },

            { IssueCode.DefinedActionMustBeReferenced                        , "Defined Action {0} must be referenced" },
            { IssueCode.DefinedMessageMustBeReferenced                       , "Defined Message {0} must be referenced" },
            { IssueCode.DefinedEnumerationMustBeReferenced                   , "Defined Enumeration {0} must be referenced" },

            { IssueCode.EnumerationMustHaveEntries                      , "Enumeration {0} must have at least one entry" },
            { IssueCode.EnumerationEntryNamesMustBeUnique                    , "Enumeration entry name {0} must be unique" },
            { IssueCode.EnumerationEntryValuesMustBePositiveNumber                   , "Enumeration entry value {0} must be a positive number" },

            { IssueCode.BackendServiceMustNotImportActions           , "Backend service {0} must not import actions" },
            { IssueCode.BackendServiceExportedActionsMustHaveEmptyOutput,   "Backend service {0} must export actions with empty output" }
        };

    }
}
