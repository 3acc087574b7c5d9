/*
 * Integer statistic whose Update adds the incoming value to the current one.
 */
namespace BrariVan.Shell.Contracts
{
    public class NumberStatisticData : TypedStatisticData<int>
    {
        public NumberStatisticData(string key, int value, bool isPersistent)
            : base(key, value, isPersistent)
        {
        }

        protected override void Update(TypedStatisticData<int> data)
        {
            // Values accumulate: 5 updated with 3 gives 8, and a further update with -2 gives 6.
            TypedValue = TypedValue + data.TypedValue;
        }
    }
}
