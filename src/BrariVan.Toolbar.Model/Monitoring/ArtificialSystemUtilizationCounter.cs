/*
 * Sums the values fed in between calls to Update into one sample per period, and tracks the
 * average and the largest of those samples. For example, Accumulate(2), Accumulate(3), Update,
 * Accumulate(1), Update gives samples 5 and 1, so Average is 3 and Maximum is 5.
 */
using System;

namespace BrariVan.Toolbar.Model.Monitoring
{
    public class ArtificialSystemUtilizationCounter
    {
        int _samplesCount;
        double _accumulator;
        double _total;
        /// <summary>
        /// Starts at double.MinValue so that the first sample always becomes the maximum, even when
        /// it is negative.
        /// </summary>
        private double _maximum = double.MinValue;

        public void Accumulate(double nextValue)
        {
            _accumulator += nextValue;
        }

        public void Update()
        {
            _maximum = Math.Max(_accumulator, _maximum);
            _total += _accumulator;
            _accumulator = 0;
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

        public double Maximum
        {
            get
            {
                // Before any Update, the MinValue seed would be returned, so zero is reported
                // instead.
                if (_samplesCount == 0)
                    return 0;
                return _maximum;
            }
        }

        public void Reset()
        {
            _accumulator = 0;
            _total = 0;
            _samplesCount = 0;
            _maximum = double.MinValue;
        }
    }
}
