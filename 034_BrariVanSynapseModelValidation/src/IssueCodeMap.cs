using System.Collections.Generic;

namespace BrariVan.Synapse.Model.Validation
{
    /// <summary>
    /// Turns each issue code into a message template; every template has one {0} slot, filled with
    /// the single text argument passed to AddIssue.
    /// </summary>
    internal static class IssueCodeMap
    {
        /// <summary>
        /// A code with no entry here has no message, so each new IssueCode needs a template added
        /// in the same change. Keys must be unique, since a duplicate key makes the collection
        /// initializer throw when this class is first used, before any rule can report. The blank
        /// lines group related codes and have no effect on lookup. The template text is shown to
        /// readers as written, so wording here changes output directly, while renaming a key only
        /// needs the matching IssueCode member renamed too. Templates use composite format syntax,
        /// so a literal brace in new text must be doubled.
        /// </summary>
        public static readonly Dictionary<IssueCode, string> Map = new Dictionary<IssueCode, string>
        {
            { IssueCode.MetadataSetIsEmpty                              , "Metadata set is empty: {0}" },
            { IssueCode.RulesCouldNotExecuteDueToOtherIssues            , "Due to other issues, these rules were failed to execute: {0}" },
            { IssueCode.EntitiesHaveDifferentAttibuteSets               , "Entities have different attribute sets: {0}" },

            { IssueCode.NameMustBeCLSCompliant                          , "Name {0} must be CLS compliant" },
            { IssueCode.NameMustNotMatchAnyKeyword                      , "Name {0} must not match any keyword" },
            { IssueCode.NamespaceMustUseDotSeparator                    , "Namespace {0} must use .(dot) separator" },

            { IssueCode.VersionNumberMustBeGreaterThanZero              , "Version number {0} must be greater than zero" },
            { IssueCode.MajorChangesAreNotAllowed                       , "Breaking change are not allowed: {0}" },

            { IssueCode.ApplicationReferenceMustNotMatchMultipleServices, "ApplicationReference {0} cannot match multiple Services" },
            { IssueCode.ServiceMustImportOrExportActions                , "Service {0} must Import or Export at least one Action" },
            
            { IssueCode.ImportActionMustBeExported                      , "Imported Action {0} must be Exported by corresponding Application" },
            { IssueCode.AppServiceMustHaveAccessToDefinedNamespace      , "Application {0} must have access to required Namespaces" },
            
            { IssueCode.NamespaceMustBeDefinedOnlyOnes                  , "Namespace {0} cannot be defined more than once" },
            { IssueCode.ActionMustBeDefinedOnlyOnes                     , "Action {0} cannot be defined more than once" },
            { IssueCode.MessageMustBeDefinedOnlyOnes                    , "Message {0} cannot be defined more than once" },
            { IssueCode.EnumerationMustBeDefinedOnlyOnes                , "Enumeration {0} cannot be defined more than once" },

            { IssueCode.ActionReferenceMustPoint                        , "Referenced Action {0} must be defined in MetadataRepository" },
            { IssueCode.MessageReferenceMustPoint                       , "Referenced Message {0} must be defined in MetadataRepository" },
            { IssueCode.EnumerationReferenceMustPoint                   , "Referenced Enumeration {0} must be defined in MetadataRepository" },
            { IssueCode.ExportActionShouldBeImported                    , "Exported Action {0} should be Imported by corresponding Application" },

            { IssueCode.ReferencedActionHasObsoleteAttribute            , "Referenced Action {0} has Obsolete attribute attached" },

            { IssueCode.ActionShouldBeReferenced                        , "Defined Action {0} must be referenced" },
            { IssueCode.MessageShouldBeReferenced                       , "Defined Message {0} must be referenced" },
            { IssueCode.EnumerationShouldBeReferenced                   , "Defined Enumeration {0} must be referenced" },

            { IssueCode.EnumerationMustDefineEntry                      , "Enumeration {0} must have at least one entry" },
            { IssueCode.EnumerationEntryMustBeUnique                    , "Enumeration entry name {0} must be unique" },
            { IssueCode.EnumerationEntryMustBeDefined                   , "Enumeration entry value {0} must be a positive number" },

            { IssueCode.BackendAppCannotDefineImportedActions           , "Backend service {0} must not import actions" },
            { IssueCode.BackendAppCanOnlyExportActionsWithEmptyOutput,   "Backend service {0} must export actions with empty output" }
        };

    }
}
