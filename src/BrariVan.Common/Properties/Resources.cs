/*
 * Holds the exception message formats as properties that return constant texts, with {0} and {1}
 * filled in by the code that throws.
 */
namespace BrariVan.Common.Properties
{
    /// <summary>
    /// The texts of this part's exception messages.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// {0} is the type and {1} is the constructor length that its ambiguous constructors share.
        /// </summary>
        internal static string AmbiguousInjectionConstructor => "The type {0} has multiple constructors of length {1}. Unable to disambiguate.";

        internal static string InstanceCannotBeDisposed => "The instance cannot be disposed while it still has child listeners.";

        internal static string MoreThenOneSectionExists => "More than one configuration section of type {0} exists.";

        internal static string MultipleInjectionConstructors => "The type {0} has multiple constructors marked with the InjectionConstructor attribute. Unable to disambiguate.";

        internal static string SectionDoesNotExist => "The configuration section of type {0} does not exist.";
    }
}
