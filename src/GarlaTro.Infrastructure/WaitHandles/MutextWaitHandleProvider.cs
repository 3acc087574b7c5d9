/*
 * Creates a wait handle over a named, initially unowned mutex, named by the prerequisite key;
 * handles with the same name share one operating-system mutex and exclude each other across
 * processes.
 */
namespace GarlaTro.Infrastructure.WaitHandles
{
    using GarlaTro.Contracts.Prerequisites;
    using GarlaTro.Infrastructure.Contracts.WaitHandles;

    using BrariVan.Common;

    using System.Threading;

    internal sealed class MutextWaitHandleProvider : ISyncKeyedPrerequisiteProvider<string, IWaitHandle>
    {
        public IWaitHandle GetValue( IKeyedPrerequisite< string > prerequisite )
        {
            Guard.ArgumentIsNotNull( prerequisite, "prerequisite" );
            return new MutexWaitHandle( new Mutex( false, prerequisite.Key ) );
        }
    }
}
