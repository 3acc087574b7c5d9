namespace GarlaTro.UI
{
    using BrariVan.Common;

    using GarlaTro.Contracts.Prerequisites;

    public static class WellKnownDeprecatedUiPrerequisites
    {
        /// <summary>
        /// Mandatory (no options: a missing provider is a metadata error) prerequisite keyed by a private enum, so only this field can name the key.
        /// </summary>
        public static readonly Prerequisite<Nothing> IconThemeLoaded = new KeyedPrerequisite<DeprecatedUiPrerequisites, Nothing>(
            DeprecatedUiPrerequisites.IconThemeLoaded,
            PrerequisiteOptions.None);

        private enum DeprecatedUiPrerequisites
        {
            IconThemeLoaded
        }
    }
}
