/*
 * Registers layout entries and returns the currently active ones as a list.
 */
using System.Collections.Generic;
using GarlaTro.Magneto.MissionControl.Contracts.Layout;

namespace GarlaTro.Magneto.MissionControl.Layout
{
    internal interface IComponentLayoutStorage
    {
        void Register(IEnumerable<MissionControlComponentLayout> layout);
        IList<MissionControlComponentLayout> GetActiveLayouts();
    }
}
