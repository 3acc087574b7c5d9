/*
 * Boolean statistic whose Update merges by OR.
 */
namespace BrariVan.Shell.Contracts
{
    public class BoolStatisticData : TypedStatisticData<bool>
    {
        public BoolStatisticData(string key, bool value, bool isPersistent)
            : base(key, value, isPersistent)
        {
        }

        protected override void Update(TypedStatisticData<bool> data)
        {
            // Once true, the value stays true: false updated with true gives true, and a later
            // false leaves it true.
            TypedValue = TypedValue | data.TypedValue;
        }
    }
}
