/*
 * Disposable internal store that splash sessions are handed to through Add.
 */
using System;
using GarlaTro.Magneto.Contracts;

namespace GarlaTro.Magneto.Model.Session;

interface ISessionsRepository : IDisposable
{
    void Add (ISplashSession session);
}
