namespace BrariVan.Synapse.Model.Validation
{
    /// <summary>
    /// Issue code
    /// </summary>
    public enum IssueCode
    {
        #region Entity level issues

        /// <summary>
        /// Namespace names could contain characters from A to Z [a-Z]. All other characters 
        /// are invalid. 
        /// </summary>
        NamesMustBeClsCompliant = 101,

        /// <summary>
        /// Buil-in type names must not be outnamespased.
        /// </summary>
        NamesMustNotMatchKeyword = 102,

        /// <summary>
        /// Complete actions name addresses a namespace where action should be published
        /// and an action name, separated by a dot.
        /// </summary>
        NamespaceMustUseDotSeparator = 103,

        #endregion //Entity level issues

        #region Versioning issues

        /// <summary>
        /// All versions must be positive numbers, greater that zero.
        /// </summary>
        VersionMustBePositiveNumber = 201,

        /// <summary>
        /// New metadata sets can have only non-breaking changes.
        /// </summary>
        BreakingChangesAreNotAllowed = 202,

        #endregion //Versioning issues

        #region Services and Actions

        /// <summary>
        /// Only one service defenition should be available for a single application
        /// </summary>
        OneServiceMustMatchOneApplication = 301,

        /// <summary>
        /// Service should export, import or do both export and import of actions
        /// </summary>
        ServiceMustExportOrImportAction = 302,

        /// <summary>
        /// Backend services could export actions only
        /// </summary>
        BackendServiceMustNotImportActions = 303,

        /// <summary>
        /// Backend services could export actions with empty output only
        /// </summary>
        BackendServiceExportedActionsMustHaveEmptyOutput = 304,

        /// <summary>
        /// Asset, which has imported an action should be registered as exported one
        /// </summary>
        ImportedActionsMustBeDeclaredAsExported = 401,

        /// <summary>
        /// Asset must see all namespaces, which is needed for it's actions, including 
        /// messages and enumerations
        /// </summary>
        ApplicationMustHaveAccessToRequiredNamespaces = 402,

        #endregion //Services and Actions

        #region Entity definitions

        /// <summary>
        /// One namespace must be defined only once within metadata set
        /// </summary>
        NamespaceNameMustBeDefinedOnce = 403,

        /// <summary>
        /// One action must be defined once
        /// </summary>
        OneActionMustBeDefinedOnce = 404,

        /// <summary>
        /// One message must be defined once
        /// </summary>
        OneMessageMustBeDefinedOnce = 405,

        /// <summary>
        /// One enumeration must be defined once
        /// </summary>
        OneEnumerationMustBeDefinedOnce = 406,

        /// <summary>
        /// All referenced actions must be defined in one of the namespaces
        /// </summary>
        ReferencedActionMustBeDefined = 411,

        /// <summary>
        /// All referenced message must be defined in one of the namespaces
        /// </summary>
        ReferencedMessageMustBeDefined = 412,

        /// <summary>
        /// All referenced enumerations must be defined in one of the namespaces
        /// </summary>
        ReferencedEnumerationMustBeDefined = 413,

        /// <summary>
        /// Exported action should be used in ast least one application
        /// </summary>
        ExportedActionsShouldBeImported = 414,

        /// <summary>
        /// An action which is not exported should be referenced at least once
        /// </summary>
        DefinedActionMustBeReferenced = 501,

        /// <summary>
        /// A message must be referenced at least once
        /// </summary>
        DefinedMessageMustBeReferenced = 502,

        /// <summary>
        /// An enumeratioon must be referenced at least once
        /// </summary>
        DefinedEnumerationMustBeReferenced = 503,

        /// <summary>
        /// An enumeration must not be empty
        /// </summary>
        EnumerationMustHaveEntries = 601,

        /// <summary>
        /// All entries must have unique names within enumeration
        /// </summary>
        EnumerationEntryNamesMustBeUnique = 602,

        /// <summary>
        /// Enumeration entries values must be positive numbers
        /// </summary>
        EnumerationEntryValuesMustBePositiveNumber = 603,
        #endregion

        #region Attributes
        /// <summary>
        /// Namespace and action should have one set of attributes
        /// </summary>
        DifferentAttributesSet = 701,

        /// <summary>
        /// Warning for using deprecated action
        /// </summary>
        ReferencedActionIsObsolete = 702,
        #endregion

        #region Infrastructure
        /// <summary>
        /// Metadata set is empty 
        /// </summary>
        MetadataIsEmpty = 901,

        /// <summary>
        /// Metadata failed some validation rules
        /// </summary>
        SomeRulesWereFailed = 902
        #endregion
    }
}
