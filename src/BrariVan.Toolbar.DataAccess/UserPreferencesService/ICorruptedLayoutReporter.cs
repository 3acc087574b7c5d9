/*
 * Publishes corrupted layout data, optionally together with the data read again afterwards.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.DataAccess.UserPreferencesService
{
    public interface ICorruptedLayoutReporter
    {
        Task PublishCorruptedData(string data);
        Task PublishCorruptedData(string data, string dataAfterReread);
    }
}
