/*
 * Builds progress subscriptions: an observer for finite stages, a disposable for indefinite ones.
 */
using System;
using GarlaTro.Magneto.Contracts;

namespace GarlaTro.Magneto.Model.Stage;

interface IStageSubscriptionFactory
{
    IObserver<IUnitProgress> CreateFinite(IFiniteStage stage, IUnitProgress target);

    IDisposable CreateIndefinite(IIndefiniteStage stage);
}
