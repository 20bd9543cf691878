/*
 * Supplies enum values and their display text for bound lists. The markup extension returns an
 * enum's values as an array, and the converter turns each value into its Description text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Markup;

namespace LorraRex
{
    /// <summary>
    /// Markup extension that provides the values of an enum type as a binding source.
    /// </summary>
    public class EnumBindingSourceExtension : MarkupExtension
    {
        private Type _enumType;


        /// <summary>
        /// Accepts an enum type, a nullable enum type or null; anything else throws when assigned,
        /// not later when the value is provided.
        /// </summary>
        public Type EnumType
        {
            get { return this._enumType; }
            set
            {
                if (value != this._enumType)
                {
                    if (null != value)
                    {
                        Type enumType = Nullable.GetUnderlyingType(value) ?? value;
                        if (!enumType.IsEnum)
                            throw new ArgumentException("Type must be for an Enum.");
                    }

                    this._enumType = value;
                }
            }
        }


        public EnumBindingSourceExtension() { }


        public EnumBindingSourceExtension(Type enumType) => EnumType = enumType;


        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // ProvideValue needs EnumType to be set, either by the property or by the constructor.
            if (null == this._enumType)
                throw new InvalidOperationException("The EnumType must be specified.");

            Type actualEnumType = Nullable.GetUnderlyingType(this._enumType) ?? this._enumType;
            Array enumValues = Enum.GetValues(actualEnumType);

            if (actualEnumType == this._enumType)
                return enumValues;

            // A nullable enum gets one extra leading slot. For example, a three-member enum yields
            // four entries, with index 0 holding the enum's zero value because
            // Array.CreateInstance fills the array with defaults.
            Array tempArray = Array.CreateInstance(actualEnumType, enumValues.Length + 1);
            enumValues.CopyTo(tempArray, 1);
            return tempArray;
        }
    }

    /// <summary>
    /// Displays the description of an enum choice.
    /// </summary>
    public class EnumDescriptionTypeConverter : EnumConverter
    {
        public EnumDescriptionTypeConverter(Type type) : base(type) { }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                if (value != null)
                {
                    // A value with no field of that name, such as an undefined number or a
                    // combined flags value, falls through to an empty string, as does null.
                    var fi = value.GetType().GetField(value.ToString());
                    if (fi != null)
                    {
                        var attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
                        // An empty Description falls back to the member name.
                        return ((attributes.Length > 0) && (!String.IsNullOrEmpty(attributes[0].Description))) ? attributes[0].Description : value.ToString();
                    }
                }
                return string.Empty;

            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
