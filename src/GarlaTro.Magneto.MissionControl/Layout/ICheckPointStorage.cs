/*
 * Stores component layouts as checkpoints. Creating one for an application instance returns its
 * id, which reading and removing a checkpoint then take; the latest checkpoint is read without an
 * id.
 */
using System.Collections.Generic;
using GarlaTro.Magneto.MissionControl.Contracts.Layout;

namespace GarlaTro.Magneto.MissionControl.Layout
{
    public interface ICheckPointStorage
    {
        void RemoveCheckPoint(string checkPointId);
        string CreateCheckPoint(string applicationInstanceId, MissionControlComponentLayout[] components);
        IEnumerable<MissionControlComponentLayout> GetCheckPointComponents(string checkPointId);
        IList<MissionControlComponentLayout> GetLatestCheckPointComponents();
    }
}
