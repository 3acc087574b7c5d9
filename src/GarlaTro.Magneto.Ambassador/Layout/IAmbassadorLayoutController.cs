/*
 * Declares an asynchronous pair: one reads the current component layout as
 * BaseAmbassadorComponentLayout items, the other loads such an array back.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using GarlaTro.Magneto.Ambassador.Contracts;

namespace GarlaTro.Magneto.Ambassador.Layout
{
    [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "<Pending>")]
    internal interface IAmbassadorLayoutController
    {
        Task<BaseAmbassadorComponentLayout[]> GetLayoutAsync();

        Task LoadLayoutAsync(BaseAmbassadorComponentLayout[] components);
    }
}
