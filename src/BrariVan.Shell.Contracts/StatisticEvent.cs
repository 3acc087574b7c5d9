/*
 * Event that wraps one statistic reading; the data must pass a null guard and cannot be replaced
 * afterwards.
 */
using BrariVan.Common;

namespace BrariVan.Shell.Contracts
{
    public class StatisticEvent
    {
        public StatisticEvent(StatisticData data)
        {
            Guard.ArgumentIsNotNull(data, "data");
            Data = data;
        }

        public StatisticData Data { get; private set; }
    }
}
