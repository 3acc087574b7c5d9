/*
 * Sets a named public property on the action's Target to Value each time the trigger fires, using
 * reflection. GetProperty resolves and checks the property first. Invoke then converts Value
 * through the property type's TypeConverter when that converter accepts Value's runtime type, and
 * assigns the result. Conversion and assignment failures of three exception types are rethrown as
 * one ArgumentException that names the value type, the property and the property type.
 */
using System;
using System.Reflection;
using System.Windows;

namespace BrariVan.Controls.Behaviors
{
    /// <summary>
    /// This TargetedTriggerAction will allow us to change any public property on the target object regardless 
    /// of if the object is enabled or not.
    /// </summary>
    public class ChangePropertyOnTarget : BindableTargetedTriggerAction
    {
        public string PropertyName
        {
            get { return (string)GetValue(PropertyNameProperty); }
            set { SetValue(PropertyNameProperty, value); }
        }

        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Does nothing when PropertyName is null or empty or when Target is null. Lookup errors
        /// from GetProperty are thrown directly, outside the try block, so they are not wrapped.
        /// </summary>
        protected override void Invoke(object parameter)
        {
            if (String.IsNullOrEmpty(PropertyName) || (Target == null))
            {
                return;
            }

            var property = GetProperty();
            var target = this.Value;
            var converter = System.ComponentModel.TypeDescriptor.GetConverter(property.PropertyType);
            Exception error = null;
            try
            {
                // For example, a string Value of "5" set on an int property is turned into the
                // number 5 by the int converter. A Value the converter can't accept, or any null
                // Value, is passed to SetValue unchanged.
                if (converter != null && Value != null && converter.CanConvertFrom(Value.GetType()))
                {
                    target = converter.ConvertFrom(Value);
                }

                property.SetValue(Target, target, null);
            }
            catch (FormatException fe)
            {
                error = fe;
            }
            catch (ArgumentException ae)
            {
                error = ae;
            }
            catch (MethodAccessException me)
            {
                error = me;
            }

            // Exception types other than the three caught above, thrown by conversion or
            // assignment, are not caught and propagate as they are.
            if (error != null)
            {
                throw new ArgumentException(
                    string.Format(
                        "Error setting value of type '{0}' on property '{1}' of type '{2}'",
                        this.Value != null ? this.Value.GetType().Name : "null",
                        this.PropertyName,
                        property.PropertyType.Name),
                    error);
            }
        }

        #region Method(s)
        /// <summary>
        /// Looks up a public property by exact name on Target's runtime type, and throws
        /// ArgumentException when none exists or when it has no setter.
        /// </summary>
        private PropertyInfo GetProperty()
        {
            var property = Target.GetType().GetProperty(PropertyName);
            if (property == null)
            {
                throw new ArgumentException(
                    string.Format(
                        "Can't find property '{0}' on type '{1}'",
                        PropertyName,
                        Target.GetType().Name));
            }

            if (!property.CanWrite)
            {
                throw new ArgumentException(
                    string.Format(
                            "Property '{0}' on type '{1}' is not writeable",
                            PropertyName,
                            Target.GetType().Name));
            }

            return property;
        }
        #endregion
        public static readonly DependencyProperty PropertyNameProperty =
            DependencyProperty.Register("PropertyName", typeof(string), typeof(ChangePropertyOnTarget));

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(object), typeof(ChangePropertyOnTarget));
    }
}
