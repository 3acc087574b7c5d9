/*
 * Saves statistic data asynchronously and signals completion with Unit.
 */
using System;
using System.Collections.Generic;
using System.Reactive;

namespace BrariVan.Shell.Contracts
{
    public interface IStatisticStorage
    {
        IObservable<Unit> Save(IEnumerable<StatisticData> data);
    }
}
