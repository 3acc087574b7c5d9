/*
 * Contract for a subject that receives its whole set of observers as one array.
 */
namespace GarlaTro.Magneto.MissionControl
{
    internal interface IConnectableObservableSubject<in TObserver>
    {
        void Connect(TObserver[] observers);
    }
}
