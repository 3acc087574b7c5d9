/*
 * Stores TimeSpan fields as their tick count in invariant-culture metadata, e.g. 90 seconds
 * becomes "900000000". Reading parses the stored string, or the field's default when the key is
 * absent, through the same parser.
 */
using System;
using System.Globalization;
using BrariVan.FX.UserPreferences.Contracts.Layout;
using BrariVan.Serialization;
using BrariVan.Shell.Contracts;

namespace BrariVan.FX.UserPreferences.LayoutManagement
{
    internal class TimeSpanFieldSerializer : BaseFieldSerializer
    {
        #region Overrides

        public override Boolean CanSerialize(ISerializationContext context, Type declaredType, String fieldName)
        {
            return declaredType == typeof(TimeSpan);
        }

        public override void Serialize(ISerializationContext context, ILayoutSection target, Type declaredType, String fieldName, Object value)
        {
            AssertCanSerialize(context, declaredType, fieldName);
            target.Metadata(fieldName, ((TimeSpan) value).Ticks.ToString(CultureInfo.InvariantCulture));
        }

        public override Object Deserialize(ISerializationContext context, ILayoutSection target, Type declaredType, String fieldName)
        {
            if(target.Contains(fieldName))
            {
                return StringToDateTime(target.Metadata(fieldName));
            }

            return context.GetDefaultValue(StringToDateTime);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Tries a plain tick count first, which NumberStyles.Number also accepts with thousands
        /// separators such as "900,000,000". It then tries TimeSpan text such as "00:01:30". If
        /// both fail it returns TimeSpan.Zero.
        /// </summary>
        private static Object StringToDateTime(String value)
        {
            Int64 ticks;
            if(!Int64.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out ticks))
            {
                TimeSpan result;
                if(!TimeSpan.TryParse(value, CultureInfo.InvariantCulture, out result))
                {
                    return default(TimeSpan);
                }
                return result;
            }
            return new TimeSpan(ticks);
        }

        #endregion
    }
}
