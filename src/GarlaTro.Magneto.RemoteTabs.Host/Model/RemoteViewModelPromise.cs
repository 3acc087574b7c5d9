/*
 * Holds the latest view-model parameter for a remote view and replays it to subscribers.
 */
using System;
using System.Reactive.Subjects;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model
{
    internal sealed class RemoteViewModelPromise : IRemoteViewModelPromise
    {
        /// <summary>
        /// Seeded with null: a subscriber receives null until a parameter is produced, then the
        /// current value and every later one.
        /// </summary>
        private readonly BehaviorSubject<IRemoteViewModelParameter> _viewModelParameterSink =
            new BehaviorSubject<IRemoteViewModelParameter>(null);

        public RemoteViewModelPromise()
        {
            
        }
        
        public RemoteViewModelPromise(IRemoteViewModelParameter remoteViewModelParameter)
        {
            _viewModelParameterSink.OnNext(remoteViewModelParameter);
        }
        public IObservable<IRemoteViewModelParameter> ViewModelParameterSink => _viewModelParameterSink;

        public void Produce(IRemoteViewModelParameter parameter)
        {
            _viewModelParameterSink.OnNext(parameter);
        }
    }
}
