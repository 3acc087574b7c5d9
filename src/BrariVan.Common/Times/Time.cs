/*
 * A time of day in which hours, minutes and seconds are each optional. Equals compares the three
 * nullable parts, so null and 0 differ. The hash and ToString treat null as 0, so new Time(9)
 * prints 09:00:00 and hashes like new Time(9, 0, 0), although the two are not equal.
 */
using BrariVan.Common.Helpers;

namespace BrariVan.Common.Times {
    public struct Time {
        public Time(int? hours, int? minutes = null, int? seconds = null) :this(){
            Hours = hours;
            Minutes = minutes;
            Seconds = seconds;
        }

        public int? Hours { get; private set; }
        public int? Minutes { get; private set; }
        public int? Seconds { get; private set; }

        public override bool Equals(object value) {

            // Requires the exact type, so only a boxed Time can be equal.
            if (value == null || value.GetType() != typeof(Time)) {
                return false;
            }

            Time vtTime = (Time)value;
            return  vtTime.Minutes == Minutes &&
                    vtTime.Seconds == Seconds &&
                    vtTime.Hours == Hours;
        }

        public override int GetHashCode() {
                return HashCodeHelper.GetHashCode(Minutes.GetValueOrDefault(), Hours.GetValueOrDefault(), Seconds.GetValueOrDefault());
        }

        public override string ToString() {
            return $"{Hours.GetValueOrDefault():00}:{Minutes.GetValueOrDefault():00}:{Seconds.GetValueOrDefault():00}";

        }
    }
}
