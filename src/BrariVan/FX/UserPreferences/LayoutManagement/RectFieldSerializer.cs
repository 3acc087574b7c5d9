/*
 * Stores a WPF Rect as a child section named after the field, with left, top, width and height
 * each written as a Double through the context's serializer, and reads it back the same way. A
 * missing child section means nothing was written; the field's configured default is then
 * returned, and a string default is parsed with Rect.Parse.
 */
using System;
using System.Windows;
using BrariVan.Serialization;
using BrariVan.Shell.Contracts;

namespace BrariVan.FX.UserPreferences.LayoutManagement
{
    internal class RectFieldSerializer : BaseFieldSerializer
    {
        #region Overrides

        public override Boolean CanSerialize(ISerializationContext context, Type declaredType, String fieldName)
        {
            return declaredType == typeof(Rect);
        }

        public override void Serialize(ISerializationContext context, ILayoutSection target, Type declaredType, String fieldName, Object value)
        {
            AssertCanSerialize(context, declaredType, fieldName);

            // A null value writes no child section, so a later Deserialize takes the default path.
            if(value == null)
            {
                return;
            }

            Rect rect = (Rect) value;
            ILayoutSection section = target.AddSection(fieldName);
            context.Serializer.SerializeField(context, section, typeof(Double), "left", rect.Left);
            context.Serializer.SerializeField(context, section, typeof(Double), "top", rect.Top);
            context.Serializer.SerializeField(context, section, typeof(Double), "width", rect.Width);
            context.Serializer.SerializeField(context, section, typeof(Double), "height", rect.Height);
        }

        public override Object Deserialize(ISerializationContext context, ILayoutSection target, Type declaredType, String fieldName)
        {
            ILayoutSection section = target.Section(fieldName);
            if(section == null)
            {
                return (context.GetDefaultValue(Parse));
            }
            
            Double left = (Double)context.Serializer.DeserializeField(context, typeof(Double), section, "left");
            Double top = (Double)context.Serializer.DeserializeField(context, typeof(Double), section, "top");
            Double width = (Double)context.Serializer.DeserializeField(context, typeof(Double), section, "width");
            Double height = (Double)context.Serializer.DeserializeField(context, typeof(Double), section, "height");

            // Rect.Empty has negative-infinity width and height, so when it was stored its sizes
            // come back as negative infinity. The Rect constructor rejects negative sizes, so the
            // empty rect is returned directly instead.
            if(Double.IsNegativeInfinity(width) || Double.IsNegativeInfinity(height))
            {
                return Rect.Empty;
            }

            return new Rect(left, top, width, height);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Converter for string defaults; an unparsable string yields new Rect(), a zero-sized rect
        /// at the origin rather than Rect.Empty.
        /// </summary>
        private static object Parse(string s)
        {
            try
            {
                return Rect.Parse(s);
            }
            catch (Exception)
            {
                // ignore errors and fall back to an empty rect.
            }
            return new Rect();
        }

        #endregion
    }
}
