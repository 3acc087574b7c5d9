/*
 * Stores UtcTime fields as the 64-bit DateTime.ToBinary form of the converted DateTime, written in
 * invariant culture, which keeps the DateTime kind along with the ticks. Reading parses the stored
 * metadata, or the field's default if the key is absent, through the same parser, and wraps the
 * result with UtcTime.AssumeUtc.
 */
using System;
using System.Globalization;
using BrariVan.FX.UserPreferences.Contracts.Layout;
using BrariVan.Serialization;
using BrariVan.Shell.Contracts;

namespace BrariVan.FX.UserPreferences.LayoutManagement
{
    internal class UtcTimeFieldSerializer2 : BaseFieldSerializer
    {
        #region Overrides

        public override Boolean CanSerialize(ISerializationContext context, Type declaredType, String fieldName)
        {
            return declaredType == typeof(UtcTime);
        }

        public override void Serialize(ISerializationContext context, ILayoutSection target, Type declaredType, String fieldName, Object value)
        {
            AssertCanSerialize(context, declaredType, fieldName);
            String time = ((UtcTime) value).ToDateTime().ToBinary().ToString(CultureInfo.InvariantCulture);
            target.Metadata(fieldName, time);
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
        /// A numeric string is treated as ToBinary output; otherwise it is parsed as
        /// invariant-culture date text. If neither parse works, default(DateTime) is returned
        /// without AssumeUtc.
        /// </summary>
        private static Object StringToDateTime(String value)
        {
            Int64 ticks;
            if(!Int64.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out ticks))
            {
                if(!DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out var result))
                {
                    return default(DateTime);
                }

                return UtcTime.AssumeUtc(result);
            }

            return UtcTime.AssumeUtc(DateTime.FromBinary(ticks));
        }

        #endregion
    }
}
