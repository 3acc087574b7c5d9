/*
 * An asynchronous byte-array store for preferences keyed by string. It is read and written one key
 * at a time or in batches through observables, alongside Enabled and Availability status.
 */
using System;
using System.Collections.Generic;
using BrariVan.Common;

namespace BrariVan.Shell.Contracts
{
    public interface IPreferencesStorage
    {
        bool Enabled { get; }
        IAvailability Availability { get; }
        IObservable<byte[]> Read(string preferenceKey);
        IObservable<bool> Write(string preferenceKey, byte[] preferenceData);

        IObservable<IDictionary<string, byte[]>> Read(IEnumerable<string> preferenceKeys);
        IObservable<bool> Write(IDictionary<string, byte[]> preferencesDictionary);
    }
}
