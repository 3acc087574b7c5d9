/*
 * Keeps a running mean of single samples: Average is the total divided by the sample count, and it
 * is zero when nothing has been added since construction or Reset.
 */
namespace BrariVan.Toolbar.Model.Monitoring
{
    public class AverageCounter
    {
        int _samplesCount;
        double _total;

        public AverageCounter()
        {
            _samplesCount = 0;
            _total = 0;
        }

        public void AddSample(double value)
        {
            _total += value;
            ++_samplesCount;
        }

        public double Average
        {
            get
            {
                if (_samplesCount == 0)
                    return 0;
                return _total / _samplesCount;
            }
        }

        public void Reset()
        {
            _total = 0;
            _samplesCount = 0;
        }
    }
}
