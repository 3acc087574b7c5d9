/*
 * Exposes an observable of view model parameters, together with a Produce method that accepts one.
 */
namespace GarlaTro.Magneto.RemoteTabs.Host.Model
{
	using System;

	internal interface IRemoteViewModelPromise
	{
		IObservable<IRemoteViewModelParameter> ViewModelParameterSink { get; }

		void Produce(IRemoteViewModelParameter viewModelParameter);
	}
}
