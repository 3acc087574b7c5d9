/*
 * Carries a single preferences policy value, the retry count.
 */
namespace BrariVan.Toolbar.DataAccess.UserPreferencesService
{
    public class PreferencesPoliciesDto
    {
        public int RetryCount { get; set; }
    }
}
