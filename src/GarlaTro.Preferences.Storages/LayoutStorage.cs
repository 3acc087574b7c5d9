/*
 * Exposes one string layout preference as Rx sequences. Read emits the stored value once, and
 * Write reports success as true or any failure as false.
 */
namespace GarlaTro.Preferences.Storages;

using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Shell.Contracts;
using GarlaTro.Preferences.Contracts;

internal sealed class LayoutStorage : ILayoutStorage
{
    private readonly IPreferenceStorage<string> _storage;
    private readonly IAvailability _availability = new DummyAvailability(true);
    
    public LayoutStorage(IPreferenceStorage<string> storage)
    {
        Guard.ArgumentIsNotNull(storage, nameof(storage));
        _storage = storage;
    }
    
    public bool Enabled => true;
    
    public IAvailability Availability => _availability;

    /// <summary>
    /// GetValueAsync starts as soon as Read is called, not on subscription. Storage errors are not
    /// caught, so they reach the subscriber as OnError.
    /// </summary>
    public IObservable<string> Read()
        => _storage.GetValueAsync().ToObservable().Select(preference => preference.GetValueOrDefault());

    /// <summary>
    /// The write also starts eagerly. Any exception becomes a single false value instead of an
    /// error.
    /// </summary>
    public IObservable<bool> Write(string layout)
        => _storage
            .WriteAsync(layout)
            .ToObservable()
            .Select(_ => true)
            .Catch((Exception error) => Observable.Return(false));
}
