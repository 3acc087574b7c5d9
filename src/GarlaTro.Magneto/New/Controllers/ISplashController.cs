/*
 * Takes commands through Execute and, being observable, pushes controller events to its
 * subscribers.
 */
using System;
using GarlaTro.Magneto.New.Controllers.Commands;
using GarlaTro.Magneto.New.Controllers.Events;

namespace GarlaTro.Magneto.New.Controllers;

interface ISplashController : IObservable<ISplashControllerEvent>
{
    public void Execute(ISplashControllerCommand command);
}
