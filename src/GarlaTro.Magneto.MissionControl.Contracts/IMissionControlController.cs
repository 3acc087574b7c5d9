/*
 * Extends IMissionControl and IMissionControlShutDownService with layout work: turning ambassador
 * component layouts to and from strings, loading and reading Mission Control component layouts,
 * and bringing a component forward.
 */
using System.Threading.Tasks;
using GarlaTro.Magneto.Ambassador.Contracts;
using GarlaTro.Magneto.MissionControl.Contracts.Layout;
using BrariVan.Shell.Contracts.Modularity;
 
 
namespace GarlaTro.Magneto.MissionControl.Contracts
{
    public interface IMissionControlController : IMissionControl, IMissionControlShutDownService
    {
        BaseAmbassadorComponentLayout DeserializeAmbassadorComponentLayout(string layout);
        
        string SerializeAmbassadorComponentLayout(BaseAmbassadorComponentLayout layout);

        Task LoadLayout(MissionControlComponentLayout[] layouts);

        /// <summary>
        /// Returns the same array type LoadLayout accepts, so its result can be fed back in.
        /// </summary>
        Task<MissionControlComponentLayout[]> GetLayout();

        /// <summary>
        /// Makes particular component in Mission Control visible to user (whether floating or docked).
        /// </summary>
        Task<bool> BringToFront(UiKey componentKey);
    }
}
